/*
 * Runs one zombie each physics step: it walks toward its target transform, turns every townsperson
 * within atkDist into a new zombie on its side, and at most once per atkCD hits a zombie that
 * follows another target. Health lives in the sibling HPshow; at zero the zombie reports its loss
 * to its target's player or enemy and destroys itself.
 */
using UnityEngine;

public class zombie : MonoBehaviour {
	[HideInInspector]
	public Transform target;
	public Renderer body;
	[HideInInspector]
	public GameObject[] zombieObj;
	[HideInInspector]
	public int level;
	[HideInInspector]
	public bool isPlayer;
	public ControllerPetZoo cpz;
	public int zombieNum;
	public float life;
	public float atk;
	public float atkCD;
	public float atkDist;
	private float timeTemp_atk;
	private HPshow hpScript;

	void Start () {
		hpScript = GetComponent<HPshow> ();
		if (isPlayer) {
			// Each saved upgrade level adds a tenth of the base value.
			life += life * PlayerPrefs.GetInt ("zombieLifeLevel" + zombieNum) / 10;
			atk += atk * PlayerPrefs.GetInt ("zombieAtkLevel" + zombieNum) / 10;
		}
		hpScript.HP = life;
		hpScript.isPlayer = isPlayer;
	}

	void FixedUpdate () {
		if (hpScript.HP <= 0) {
			if (isPlayer) {
				target.GetComponent<player> ().zombieDown ();
			} else {
				target.GetComponent<enemy> ().zombieDown ();
			}
			Destroy (gameObject);
			return;
		}
		if (!target) {
			return;
		}
		cpz.SetDestination (target.position);

		foreach (GameObject p in GameObject.FindGameObjectsWithTag ("people")) {
			if (Vector3.Distance (p.transform.position, transform.position) < atkDist) {
				infect (p);
			}
		}

		if (Time.time < timeTemp_atk) {
			return;
		}
		foreach (GameObject z in GameObject.FindGameObjectsWithTag ("zombie")) {
			zombie zombieScript = z.GetComponent<zombie> ();
			// Sharing a target means sharing a side, which also excludes this zombie itself; the
			// break limits each cooldown to one hit.
			if (zombieScript.target != target && Vector3.Distance (z.transform.position, transform.position) < atkDist) {
				z.GetComponent<HPshow> ().hit (atk);
				timeTemp_atk = Time.time + atkCD;
				break;
			}
		}
	}

	private void infect (GameObject p) {
		// Random.Range (0, level) picks a prefab index from 0 to level - 1, so level 3 chooses 0,
		// 1 or 2.
		zombie zombieScript = Instantiate (zombieObj [Random.Range (0, level)], p.transform.position, Quaternion.identity).GetComponent<zombie> ();
		Destroy (p);
		zombieScript.target = target;
		zombieScript.body.material.mainTexture = body.material.mainTexture;
		zombieScript.isPlayer = isPlayer;
		zombieScript.zombieObj = zombieObj;
		zombieScript.level = level;
		zombieScript.cpz.agent.speed = cpz.agent.speed;

		if (isPlayer) {
			target.GetComponent<player> ().zombieAdd ();
			GameObject.FindGameObjectWithTag ("gameManage").GetComponent<gameManage> ().coinAdd ();
		} else {
			target.GetComponent<enemy> ().zombieAdd ();
		}
	}

	public void recover () {
		hpScript.HP = life;
		hpScript.recover ();
	}
}
