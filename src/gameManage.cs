using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class gameManage : MonoBehaviour {
	[HideInInspector]
	public bool btnRecoverDO = true;
	[HideInInspector]
	public bool btnAddZombieDO = true;
	[HideInInspector]
	public bool btnSpeedDO = true;
	public Texture[] zombieColor;
	[HideInInspector]
	public int[] enemyCountLevel;
	private int enemyCountTemp;
	public int[] zombieCountLevel;
	public Text levelText;
	public GameObject[] zombieObj;
	public player playerScript;
	public GameObject gameWinUI;
	public GameObject gameLoseUI;
	public Text showText;
	public Text coinText;
	[HideInInspector]
	public int[] rewardLevel;
	public Text rewardText;
	[HideInInspector]
	public string[] enemyName;
	public GameObject nameInUI;
	public float btnRecoverCD;
	public float btnAddZombieCD;
	public float btnSpeedCD;
	private int level;
	private int levelTempZombieCount;
	private int levelTempEnemyCount;
	private int coinCount;
	public Camera cam;
	public Text failText;
	public Text winText;
	[HideInInspector]
	public string[] sceneName;
	public GameObject buttonRestart;
	public GameObject controlTis;
	public GameObject playTis;

	private void countCheck () {
		rewardLevel = new int[31];
		rewardLevel [0] = 0;
		rewardLevel [1] = 50;
		rewardLevel [2] = 70;
		rewardLevel [3] = 90;
		rewardLevel [4] = 110;
		rewardLevel [5] = 130;
		rewardLevel [6] = 150;
		rewardLevel [7] = 170;
		rewardLevel [8] = 190;
		rewardLevel [9] = 210;
		rewardLevel [10] = 230;
		rewardLevel [11] = 250;
		rewardLevel [12] = 270;
		rewardLevel [13] = 290;
		rewardLevel [14] = 310;
		rewardLevel [15] = 330;
		rewardLevel [16] = 350;
		rewardLevel [17] = 370;
		rewardLevel [18] = 390;
		rewardLevel [19] = 410;
		rewardLevel [20] = 430;
		rewardLevel [21] = 450;
		rewardLevel [22] = 470;
		rewardLevel [23] = 490;
		rewardLevel [24] = 510;
		rewardLevel [25] = 530;
		rewardLevel [26] = 550;
		rewardLevel [27] = 570;
		rewardLevel [28] = 590;
		rewardLevel [29] = 610;
		rewardLevel [30] = 630;

		enemyName = new string[25];
		enemyName [0] = "Malcolm";
		enemyName [1] = "Linda";
		enemyName [2] = "Максим";
		enemyName [3] = "Joan";
		enemyName [4] = "Betty";
		enemyName [5] = "Whitney";
		enemyName [6] = "asdfasdf";
		enemyName [7] = "XXavieRR";
		enemyName [8] = "James";
		enemyName [9] = "Gary";
		enemyName [10] = "Mark";
		enemyName [11] = "William";
		enemyName [12] = "Hen[RY]";
		enemyName [13] = "Martin";
		enemyName [14] = "Mikhail44";
		enemyName [15] = "Joseph";
		enemyName [16] = "Gigi";
		enemyName [17] = "Rachel";
		enemyName [18] = "Reese";
		enemyName [19] = "Jennie";
		enemyName [20] = "REVV";
		enemyName [21] = "Carmen";
		enemyName [22] = "Jeff";
		enemyName [23] = "Eric";
		enemyName [24] = "RIOTTT";

		sceneName = new string[26];
		sceneName [0] = "Shanghai";
		sceneName [1] = "walker";
		sceneName [2] = "bombay";
		sceneName [3] = "Nagasaki";
		sceneName [4] = "Busan";
		sceneName [5] = "l3Ak";
		sceneName [6] = "Chicago";
		sceneName [7] = "London";
		sceneName [8] = "PAPPY";
		sceneName [9] = "Munich";
		sceneName [10] = "Moscow";
		sceneName [11] = "GENERAL";
		sceneName [12] = "1469434573";
		sceneName [13] = "Sydney";
		sceneName [14] = "Madrid";
		sceneName [15] = "WALLER456";
		sceneName [16] = "Toronto";
		sceneName [17] = "Kuala Lumpur";
		sceneName [18] = "Milan";
		sceneName [19] = "Jak[arta]";
		sceneName [20] = "Taipei";
		sceneName [21] = "St Paul";
		sceneName [22] = "Mexico City";
		sceneName [23] = "POP-Vienna";
		sceneName [24] = "Bragg";
		sceneName [25] = "Melbourne";

		enemyCountLevel = new int[8];
		enemyCountLevel [0] = 1;
		enemyCountLevel [1] = 1;
		enemyCountLevel [2] = 2;
		enemyCountLevel [3] = 3;
		enemyCountLevel [4] = 4;
		enemyCountLevel [5] = 5;
		enemyCountLevel [6] = 6;
		enemyCountLevel [7] = 7;
	}

	void Start () {
		countCheck ();

		level = PlayerPrefs.GetInt("level");
		if (level == 0) {
			PlayerPrefs.SetInt ("level", 1);
			level = 1;
		}

		if (controlTis && level == 1) {
			controlTis.SetActive (true);
		}
		if (playTis && level == 1) {
			playTis.SetActive (true);
		}

		int sceneNameCount = level;
		if (sceneNameCount >= sceneName.Length) {
			sceneNameCount = Random.Range (0, sceneName.Length);
		}
		levelText.text = "Level  " + level + " - " + sceneName [sceneNameCount];

		coinCount = PlayerPrefs.GetInt("coin");
		coinText.text = string.Empty + coinCount;

		GameObject[] enemyWalkPoint = GameObject.FindGameObjectsWithTag ("enemyWalkPoint");

		levelTempZombieCount = level;
		if (levelTempZombieCount >= zombieCountLevel.Length) {
			levelTempZombieCount = zombieCountLevel.Length - 1;
		}
		levelTempEnemyCount = level;
		if (levelTempEnemyCount >= enemyCountLevel.Length) {
			levelTempEnemyCount = enemyCountLevel.Length - 1;
		}
		for (int i=0;i<enemyCountLevel[levelTempEnemyCount];i++) {
			GameObject[] enemyWalkPoint1 = GameObject.FindGameObjectsWithTag ("enemyWalkPoint");

			Transform enemyTarget = enemyWalkPoint1 [Random.Range (0, enemyWalkPoint1.Length)].transform;
			enemy enemyScript =
				Instantiate ((Resources.Load ("enemyTarget") as GameObject),
					enemyTarget.position, Quaternion.identity).GetComponent<enemy> ();
			enemyScript.zombieObj = zombieObj;
			enemyScript.zombieCount = Random.Range (zombieCountLevel [levelTempZombieCount] - 2, zombieCountLevel [levelTempZombieCount] + 2);
			if (i >= zombieColor.Length) {
				enemyScript.zombieColor = zombieColor [Random.Range (0, zombieColor.Length)];
			} else {
				enemyScript.zombieColor = zombieColor [i];
			}
			enemyScript.level = level;
			int namesPerEnemy = Mathf.FloorToInt (enemyName.Length / enemyCountLevel [levelTempEnemyCount]);
			enemyScript.nameText = enemyName [Random.Range (i * namesPerEnemy, i * namesPerEnemy + namesPerEnemy)] + "<color=#81C194FF><size=10>'s Zombie</size></color>";
			GameObject nameInUI1 = Instantiate (nameInUI, nameInUI.transform.position, Quaternion.identity);
			nameInUI1.GetComponent<Text>().text = enemyScript.nameText;
			nameInUI1.SetActive (true);
			nameInUI1.transform.SetParent (nameInUI.transform.parent);
			nameInUI1.transform.localScale = new Vector3 (1, 1, 1);
			enemyScript.nameInUI = nameInUI1;
			enemyTarget.gameObject.SetActive (false);
		}
	
		for (int i=0;i<enemyWalkPoint.Length;i++) {
			enemyWalkPoint [i].SetActive (true);
		}

		playerScript.zombieObj = zombieObj;
		playerScript.begin ();

		enemyCountTemp = enemyCountLevel[levelTempEnemyCount];
	}

	private IEnumerator WaitSeconds(int seconds, string sceneName, Text updateText) {
		updateText.text = "Finding Server...";
		yield return new WaitForSeconds(seconds);
		updateText.text = "Connecting...";
		yield return new WaitForSeconds(seconds);
		updateText.text = "Negotiating Speed...";
		yield return new WaitForSeconds(seconds / 2);

		AsyncOperation asyn = SceneManager.LoadSceneAsync (sceneName);

		while (!asyn.isDone) {
			updateText.text = "Loading...";
			
			yield return null;
		}
	}
	public void btnRestart () {
		buttonRestart.SetActive (false);
		StartCoroutine (WaitSeconds (2, "gameCity", failText));
		failText.text = "Your zombies were destroyed";
	}
	public void btnPause () {
		Time.timeScale = 0;
	}
	public void btnResume () {
		Time.timeScale = 1;
	}
	public void btnMain () {
		Time.timeScale = 1;
		SceneManager.LoadScene ("main");
	}
	public void btnNext () {
		Time.timeScale = 1;
		StartCoroutine (WaitSeconds (2, "gameCity", winText));
		winText.text = "Congratulations on being King of Zombies";
	}

	public void btnRecover (btnLock btnL) {
		if (btnRecoverDO) {
			btnRecoverDO = false;
			btnL.begin ();
			btnL.btnName = "btnRecover";
			btnL.CD = btnRecoverCD;

			GameObject[] gos = GameObject.FindGameObjectsWithTag ("zombie");
			foreach (GameObject g in gos) {
				zombie zombieScript = g.GetComponent<zombie> ();
				if (zombieScript.isPlayer) {
					zombieScript.recover ();
				}
			}
		}
	}

	public void btnSpeed (btnLock btnL) {
		if (btnSpeedDO) {
			btnSpeedDO = false;
			btnL.begin ();
			btnL.btnName = "btnSpeed";
			btnL.CD = btnSpeedCD;

			saveSpeed = playerScript.etc.tmSpeed;
			speedup (5);
		}
	}
	float saveSpeed;

	private async void speedup (int seconds) {
		Debug.Log ("Waiting 1 second...");
		playerScript.etc.tmSpeed = playerScript.etc.tmSpeed + 5;

		await System.Threading.Tasks.Task.Delay (System.TimeSpan.FromSeconds (seconds));
		playerScript.etc.tmSpeed = saveSpeed;
		Debug.Log ("Done!");
	}

	public void btnAddZombie (btnLock btnL) {
		if (btnAddZombieDO) {
			btnAddZombieDO = false;
			btnL.begin ();
			btnL.btnName = "btnAddZombie";
			btnL.CD = btnAddZombieCD;

			playerScript.addZombie ();
		}
	}

	private IEnumerator waitShowText () {
		yield return new WaitForSeconds (1.7f);
		showText.gameObject.SetActive (false);
	}

	public void enemyDie (string enemyName) {
		enemyCountTemp--;
		showText.gameObject.SetActive (false);
		showText.gameObject.SetActive (true);
		showText.text = enemyName + "<color=#81C194FF><size=90>'s Zombies Destroyed</size></color>";
		StartCoroutine (waitShowText ());

		if (enemyCountTemp <= 0) {
			StartCoroutine (waitGameWin ());

			int rewardLevelCount = level;
			if (rewardLevelCount >= rewardLevel.Length) {
				rewardLevelCount = rewardLevel.Length - 1;
			}
			rewardText.text = "+" + rewardLevel [rewardLevelCount];
			PlayerPrefs.SetInt ("coin", coinCount + rewardLevel [rewardLevelCount]);

			level++;
			PlayerPrefs.SetInt ("level", level);
		}
	}

	private IEnumerator waitGameWin () {
		yield return new WaitForSeconds (2);
		gameWinUI.SetActive (true);
	}

	public void gameLose () {
		StartCoroutine (waitGameLose ());

		PlayerPrefs.SetInt("coin", coinCount);
	}

	private IEnumerator waitGameLose () {
		yield return new WaitForSeconds (2);
		gameLoseUI.SetActive (true);
	}

	void Update () {
#if UNITY_EDITOR
		if (Input.GetKeyDown ("delete")) {
			PlayerPrefs.DeleteAll ();
		}
#endif
	}

	public void coinAdd () {
		coinCount++;
		coinText.text = string.Empty + coinCount;
	}
}
