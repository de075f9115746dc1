/*
 * Draws a health bar above the object through OnGUI. hit lowers HP and shows the bar for three
 * seconds, and recover shows it again. The bar's full width comes from HP as it stands 0.1 seconds
 * after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HPshow : MonoBehaviour {
	private float HPAll;
	[HideInInspector]
	public float HP = 100;
	[HideInInspector]
	public bool isPlayer;
	private bool bloodPlayDO;
	private GameObject cameraOBJ;

	public Texture2D blood_red;
	public Texture2D blood_green;
	public Texture2D blood_black;

	void Start () {
		cameraOBJ = GameObject.FindGameObjectWithTag ("MainCamera");
		StartCoroutine (waitHP());
	}

	private IEnumerator waitHP () {
		yield return new WaitForSeconds (0.1f);
		// Whatever HP holds 0.1 seconds after Start becomes the maximum, so HP set by other code
		// within that delay counts as full health.
		HPAll = HP;
	}

	public void hit (float HPdown) {
		HP -= HPdown;

		if (HP <= 0) {
			HP = 0;
			bloodPlayDO = false;
		} else {
			bloodPlayDO = true;
			StartCoroutine (waitBloodPlay());
		}
	}

	private IEnumerator waitBloodPlay () {
		yield return new WaitForSeconds (3);
		bloodPlayDO = false;
	}

	public void recover () {
		bloodPlayDO = true;
		StartCoroutine (waitBloodPlay());
	}

	void OnGUI () {
		if (bloodPlayDO) {
			Vector3 headPosition = new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z);
			Vector2 screenPosition = cameraOBJ.GetComponent<Camera> ().WorldToScreenPoint (headPosition);
			// WorldToScreenPoint measures y from the bottom and GUI measures it from the top, so y
			// is flipped.
			screenPosition = new Vector2 (screenPosition.x, Screen.height - screenPosition.y);

			// A 1280-pixel-wide screen with HPAll 100 gives w = 50 and h = 5, and HP 40 then fills
			// w1 = 20.
			float w = Screen.width * HPAll / 2 / 1280;
			float h = w / 10;

			if (HP < 0) {
				HP = 0;
			}
			float w1 = w * HP / HPAll;

			GUI.DrawTexture (new Rect (screenPosition.x - w / 2, screenPosition.y - h, w, h), blood_black);

			if (isPlayer) {
				GUI.DrawTexture (new Rect (screenPosition.x - w / 2, screenPosition.y - h, w1, h), blood_red);
			} else {
				GUI.DrawTexture (new Rect (screenPosition.x - w / 2, screenPosition.y - h, w1, h), blood_green);
			}
		}
	}
}
