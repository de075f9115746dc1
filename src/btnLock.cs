/*
 * Shows a cooldown after begin: each frame it writes the whole seconds left of CD, and once the
 * time runs out it hides that text and sets the gameManage flag chosen by btnName.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnLock : MonoBehaviour {
	[HideInInspector]
	public string btnName;
	[HideInInspector]
	public float CD;
	public Text cdText;
	private float beginTime;
	private bool lockDO;

	public void begin () {
		beginTime = Time.time;
		lockDO = true;
		cdText.gameObject.SetActive (true);
	}

	void Update () {
		if (!lockDO) {
			return;
		}
		float timeLeft = beginTime + CD - Time.time;
		if (timeLeft > 0) {
			// CeilToInt shows 2.3 seconds left as 3 and 0.4 as 1, never 0.
			cdText.text = string.Empty + Mathf.CeilToInt (timeLeft);
			return;
		}
		lockDO = false;
		cdText.gameObject.SetActive (false);

		gameManage gameScript = GameObject.FindGameObjectWithTag ("gameManage").GetComponent<gameManage> ();
		if (btnName == "btnRecover") {
			gameScript.btnRecoverDO = true;
		} else if (btnName == "btnSpeed") {
			gameScript.btnSpeedDO = true;
		} else if (btnName == "btnAddZombie") {
			gameScript.btnAddZombieDO = true;
		}
	}
}
