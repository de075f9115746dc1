/*
 * Spawns zombies that take this enemy as their target, then moves it between enemyWalkPoint
 * objects and at intervals switches to chasing the player or nearby people for a few seconds. Its
 * scale grows with the zombie count that zombieAdd and zombieDown keep current. When that count
 * reaches zero it reports its name to gameManage, removes its name labels and destroys itself
 * three seconds later. Movement waits one second after Start, when the walk points are gathered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class enemy : MonoBehaviour {
	public int zombieCount;
	[HideInInspector]
	public int level;
	public float speed;
	public float turnCD;
	private float timeTemp_turn;
	public float checkCD;
	public float checkDist;
	public float checkPlayerDist;
	[HideInInspector]
	public GameObject[] zombieObj;
	public Texture zombieColor;
	[HideInInspector]
	public string nameText;
	[HideInInspector]
	public GameObject nameInUI;
	private float timeTemp_check;
	private GameObject[] enemyWalkPoint;
	Transform target;
	private bool fireDO;
	private int zombieCountTemp;
	private bool beginDO;
	private GameObject nameObj;

	void Start () {
		// level sets how many zombieObj prefabs can be picked, so it is clamped to the array size,
		// and Random.Range with int bounds excludes the upper bound.
		if (level > zombieObj.Length) {
			level = zombieObj.Length;
		}
		if (level == 1) {
			zombieCount = 2;
		}
		for (int i=0;i<zombieCount;i++) {
			zombie zombieScript =
				Instantiate (zombieObj[Random.Range(0,level)], transform.position, Quaternion.identity).GetComponent<zombie>();
			zombieScript.target = transform;
			zombieScript.body.material.mainTexture = zombieColor;
			zombieScript.zombieObj = zombieObj;
			zombieScript.level = level;
		}

		StartCoroutine(waitBegin());

		// The next wander target comes after turnCD plus or minus half of it, so a turnCD of 4
		// gives 2 to 6 seconds.
		timeTemp_turn = Time.time + turnCD + Random.Range (-turnCD / 2, turnCD / 2);
		zombieCountTemp = zombieCount;

		scaleCheck ();

		name nameScript = Instantiate ((Resources.Load ("name") as GameObject), transform.position, Quaternion.identity).GetComponent<name> ();
		nameScript.nameText = nameText;
		nameScript.parentObj = transform;
		nameObj = nameScript.gameObject;
	}

	private IEnumerator waitBegin () {
		yield return new WaitForSeconds (1);
		beginDO = true;
		enemyWalkPoint = GameObject.FindGameObjectsWithTag ("enemyWalkPoint");
	}

	void FixedUpdate () {
		if (!beginDO) {
			return;
		}

		if (Time.time > timeTemp_turn && !fireDO) {
			target = enemyWalkPoint [Random.Range (0, enemyWalkPoint.Length)].transform;
			timeTemp_turn = Time.time + turnCD + Random.Range (-turnCD / 2, turnCD / 2);
		}

		// timeTemp_check starts at zero, so the first check runs as soon as movement begins, and
		// while fireDO is set neither wandering nor checks change the target.
		if (Time.time > timeTemp_check && !fireDO) {
			GameObject[] zombies = GameObject.FindGameObjectsWithTag ("Player");
			foreach (GameObject zombie in zombies) {
				// Priority is playerTarget within checkPlayerDist (chased 7 s), else the nearest
				// people within checkDist (6 s), else the nearest Player within checkDist (7 s).
				if (zombie.name == "playerTarget") {
					if (Vector3.Distance (zombie.transform.position, transform.position) < checkPlayerDist) {
						target = zombie.transform;
			
						fireDO = true;
						StartCoroutine (waitFireOver (7));
					} else if (FindClosest ("people")) {
						target = FindClosest ("people").transform;
						fireDO = true;
						StartCoroutine (waitFireOver (6));
					} else if (FindClosest ("Player")) {
						target = FindClosest ("Player").transform;
						fireDO = true;
						StartCoroutine (waitFireOver (7));
					}
					break;
				}
			}
			timeTemp_check = Time.time + checkCD + Random.Range (-checkCD / 2, checkCD / 2);
		}

		if (target) {
			transform.Translate (Vector3.forward * speed * Time.deltaTime);
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (target.position - transform.position), 3 * Time.deltaTime);
		}
	}

	private IEnumerator waitFireOver (int timeCount) {
		yield return new WaitForSeconds (timeCount);
		fireDO = false;
		timeTemp_check = Time.time + checkCD + Random.Range (-checkCD / 2, checkCD / 2);
	}

	public GameObject FindClosest (string str) {
		GameObject[] zombies = GameObject.FindGameObjectsWithTag (str);
		float distance = Mathf.Infinity;
		Vector3 position = transform.position;
		closest = null;
		foreach (GameObject zombie in zombies) {
			Vector3 direction = zombie.transform.position - position;
			float curDistance = direction.sqrMagnitude;
			// Squared distances avoid square roots, so the range test uses checkDist squared; the
			// enemy itself is skipped, and null is returned when nothing is in range.
			if (curDistance < distance && zombie != gameObject && curDistance < checkDist * checkDist) {
				closest = zombie;
				distance = curDistance;
			}
		}
		return closest;
	}
	GameObject closest;

	public void zombieAdd () {
		zombieCountTemp++;

		scaleCheck ();
	}

	public void zombieDown () {
		zombieCountTemp--;

		scaleCheck ();

		if (zombieCountTemp <= 0) {
			GameObject.FindGameObjectWithTag ("gameManage").GetComponent<gameManage>().enemyDie(nameText);
			StartCoroutine (waitDestroy ());

			if (nameInUI) {
				Destroy (nameInUI);
			}
			Destroy (nameObj);
		}
	}

	private IEnumerator waitDestroy () {
		yield return new WaitForSeconds (3);
		Destroy (gameObject);
	}

	private void scaleCheck () {
		// Integer division means 9 zombies give scale 1 and 25 give scale 3.
		int scaleX = 1 + zombieCountTemp / 10;
		transform.localScale = new Vector3 (scaleX, scaleX, scaleX);
	}
}
