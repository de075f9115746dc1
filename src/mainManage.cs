using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class mainManage : MonoBehaviour {
    public Text coinText, pieceTextAtk, pieceTextLife, pieceTextSpeed, succesText, skillText;
    public string[] skillStr;
    public Text unlockText;
    public int[] pieceCountSpeed;
    public int[] pieceCountLife;
    public int[] pieceCountAtk;
    public float[] zombieXS;
    public Slider lifeSlider, atkSlider, speedSlider;
    public GameObject[] zombieObj;
    public GameObject propertyUI;
    public GameObject lockText;
    public GameObject noMoneyUI;
    int zombieNum;
    [HideInInspector] public int coinCount;
    public int[] zombieUnlockLevel;
    public Transform createPoint, target;
    public InputField Myname;
    public GameObject warning;
    int level;
    GameObject zombieTemp;

    int zombieLifeLevel, zombieAtkLevel, speedLevel;

    /// <summary>
    /// Costs per upgrade step, indexed by the current level 0..9. Life and attack costs are
    /// multiplied by the creature's zombieXS before display and payment.
    /// </summary>
    private void countCheck() {

        pieceCountSpeed = new int[10];
        pieceCountLife = new int[10];
        pieceCountAtk = new int[10];

        //速度
        pieceCountSpeed[0] = 50;
        pieceCountSpeed[1] = 100;
        pieceCountSpeed[2] = 150;
        pieceCountSpeed[3] = 200;
        pieceCountSpeed[4] = 250;
        pieceCountSpeed[5] = 300;
        pieceCountSpeed[6] = 350;
        pieceCountSpeed[7] = 400;
        pieceCountSpeed[8] = 450;
        pieceCountSpeed[9] = 500;

        //生命
        pieceCountLife[0] = 10;
        pieceCountLife[1] = 20;
        pieceCountLife[2] = 30;
        pieceCountLife[3] = 40;
        pieceCountLife[4] = 50;
        pieceCountLife[5] = 60;
        pieceCountLife[6] = 70;
        pieceCountLife[7] = 80;
        pieceCountLife[8] = 90;
        pieceCountLife[9] = 100;


        pieceCountAtk[0] = 10;
        pieceCountAtk[1] = 20;
        pieceCountAtk[2] = 30;
        pieceCountAtk[3] = 40;
        pieceCountAtk[4] = 50;
        pieceCountAtk[5] = 60;
        pieceCountAtk[6] = 70;
        pieceCountAtk[7] = 80;
        pieceCountAtk[8] = 90;
        pieceCountAtk[9] = 100;
        
        
    }

    public int freeCoinCount;

    public GameObject[] freeCoinBtn;
    public Text[] freeCoinText;

    bool connect;

    void Start() {
		countCheck ();

        level = PlayerPrefs.GetInt("level");
        // GetInt returns 0 when the key is missing, so 0 means first launch and the player starts
        // at level 1.
        if (level == 0) {

            PlayerPrefs.SetInt("level", 1);
            level = 1;
        }


        // Marks the first creature type as owned on first launch.
        if (PlayerPrefs.GetInt("zombie0") == 0) {
            PlayerPrefs.SetInt("zombie0", 1);
        }

        coinCount = PlayerPrefs.GetInt("coin");
        coinText.text = string.Empty + coinCount;

        check();
        checkSpeed();

        Myname.text = PlayerPrefs.GetString("PName");

    }

    /// <summary>
    /// Only reachable while speedLevel &lt; 10, because checkSpeed hides the button's parent at 10.
    /// Index 10 would be out of range.
    /// </summary>
    public void btnUpgradeSpeed() {
        if (coinCount >= pieceCountSpeed[speedLevel]) {

            coinCount -= pieceCountSpeed[speedLevel];
            PlayerPrefs.SetInt("coin", coinCount);
            coinText.text = string.Empty + coinCount;

            
            succesText.text = "Upgrade Success！";
            // Turning it off and on again restarts whatever runs on enable, so the message replays
            // even if it is already showing.
            succesText.gameObject.SetActive(false);
            succesText.gameObject.SetActive(true);

            speedLevel++;
            PlayerPrefs.SetInt("speedLevel", speedLevel);
            checkSpeed();
        } else {
            noMoneyUI.SetActive(true);
        }
    }

    void checkSpeed() {

        speedLevel = PlayerPrefs.GetInt("speedLevel");

        // Maps levels 0..10 onto the slider's 0..1 range, e.g. level 4 gives 0.4.
        speedSlider.value = 0.1f * speedLevel;

        if (speedLevel >= 10) {

            pieceTextSpeed.transform.parent.gameObject.SetActive(false);
        } else {

            pieceTextSpeed.transform.parent.gameObject.SetActive(true);
            pieceTextSpeed.text = string.Empty + pieceCountSpeed[speedLevel];
        }
    }

    public void btnPrevious() {
        // Wraps around in both directions so the selection never leaves zombieObj.
        zombieNum--;
        if (zombieNum < 0) {
            zombieNum = zombieObj.Length - 1;
        }
        check();
    }
    public void btnNext() {
        zombieNum++;
        if (zombieNum > zombieObj.Length - 1) {
            zombieNum = 0;
        }
        check();
    }

    /*切换……*/
    void check() {

        //销毁
        if (zombieTemp) {
            // Removes the old preview first so only one creature stands at createPoint.
            Destroy(zombieTemp);
        }

        //克隆
        zombieTemp = Instantiate(zombieObj[zombieNum], createPoint.position, createPoint.rotation);

        zombieTemp.GetComponent<zombie>().target = target;
        // Parented to the preview so the effect is destroyed along with it.
        Instantiate(Resources.Load("FX/Birth_fx") as GameObject, zombieTemp.transform.position, Quaternion.identity).transform.SetParent(zombieTemp.transform);
        skillText.text = string.Empty + skillStr[zombieNum];

        // Levels are stored per creature type, e.g. "zombieLifeLevel2" for the third type.
        zombieLifeLevel = PlayerPrefs.GetInt("zombieLifeLevel" + zombieNum);
        zombieAtkLevel = PlayerPrefs.GetInt("zombieAtkLevel" + zombieNum);

        lifeSlider.value = 0.1f * zombieLifeLevel;
        if (zombieLifeLevel >= 10) {

            pieceTextLife.transform.parent.gameObject.SetActive(false);
        } else {

            pieceTextLife.transform.parent.gameObject.SetActive(true);
            // Example: level 2 costs 30; with zombieXS 1.5 the price shown is 45.
            pieceTextLife.text = string.Empty + Mathf.FloorToInt(pieceCountLife[zombieLifeLevel] * zombieXS[zombieNum]);
        }

        atkSlider.value = 0.1f * zombieAtkLevel;
        if (zombieAtkLevel >= 10) {

            pieceTextAtk.transform.parent.gameObject.SetActive(false);
        } else {

            pieceTextAtk.transform.parent.gameObject.SetActive(true);
            pieceTextAtk.text = string.Empty + Mathf.FloorToInt(pieceCountAtk[zombieAtkLevel] * zombieXS[zombieNum]);

        }

        // Upgrades are offered only once the saved level reaches this creature's unlock level.
        if (zombieUnlockLevel[zombieNum] <= level) {
            propertyUI.SetActive(true);
            lockText.SetActive(false);
        } else {
            propertyUI.SetActive(false);
            lockText.SetActive(true);
            unlockText.text = "Unlock at the third level " + zombieUnlockLevel[zombieNum];
        }
    }

    public void btnUpgradeLife() {
        // Same precondition as speed: the button is hidden once the level reaches 10. The cost is
        // floored before it is deducted, matching the displayed price.
        if (coinCount >= Mathf.FloorToInt(pieceCountLife[zombieLifeLevel] * zombieXS[zombieNum])) {

            coinCount -= Mathf.FloorToInt(pieceCountLife[zombieLifeLevel] * zombieXS[zombieNum]);
            PlayerPrefs.SetInt("coin", coinCount);
            coinText.text = string.Empty + coinCount;

            
            succesText.text = "Upgrade Success！";
            succesText.gameObject.SetActive(false);
            succesText.gameObject.SetActive(true);

            zombieLifeLevel++;
            PlayerPrefs.SetInt("zombieLifeLevel" + zombieNum, zombieLifeLevel);
            check();
        } else {
            noMoneyUI.SetActive(true);
        }
    }

    public void btnUpgradeAtk() {
        if (coinCount >= Mathf.FloorToInt(pieceCountAtk[zombieAtkLevel] * zombieXS[zombieNum])) {

            coinCount -= Mathf.FloorToInt(pieceCountAtk[zombieAtkLevel] * zombieXS[zombieNum]);
            PlayerPrefs.SetInt("coin", coinCount);
            coinText.text = string.Empty + coinCount;

            
            succesText.text = "Upgrade Success！";
            succesText.gameObject.SetActive(false);
            succesText.gameObject.SetActive(true);

            zombieAtkLevel++;
            PlayerPrefs.SetInt("zombieAtkLevel" + zombieNum, zombieAtkLevel);
            check();
        } else {
            noMoneyUI.SetActive(true);
        }
    }

    public void btnPlay() {


        // A name made only of spaces counts as empty. The untrimmed text is what gets saved.
        if (Myname.text.Trim() == string.Empty) {

            blinkWarning();

            skillText.text = "Enter Name...";

            return;
        }

        PlayerPrefs.SetString("PName", Myname.text);
        PlayerPrefs.Save();

        skillText.text = "Connecting...";

        StartCoroutine(WaitSeconds(4, "gameCity"));
    }

    /// <summary>
    /// Each await resumes on Unity's main thread, so SetActive is called from there. Eight
    /// half-second waits blink the warning for 4 seconds, and it ends visible.
    /// </summary>
    async void blinkWarning() {

        Debug.Log("Waiting 1 second...");

        // 显示的时候
        warning.SetActive(true);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 不显示的时候
        warning.SetActive(false);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 显示的时候
        warning.SetActive(true);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 不显示的时候
        warning.SetActive(false);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 显示的时候
        warning.SetActive(true);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 不显示的时候
        warning.SetActive(false);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 显示的时候
        warning.SetActive(true);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 不显示的时候
        warning.SetActive(false);
        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5f));

        // 显示的时候
        warning.SetActive(true);

    }

    /// <summary>
    /// With seconds = 4: status for 4 s, then 2 s (integer halving), then the scene loads while
    /// "Loading..." shows.
    /// </summary>
    IEnumerator WaitSeconds(int seconds, string sceneName) {

        yield return new WaitForSeconds(seconds);

        skillText.text = "Negotiating Speed...";

        yield return new WaitForSeconds(seconds / 2);

        AsyncOperation asyn = SceneManager.LoadSceneAsync(sceneName);
        while (!asyn.isDone) {
            skillText.text = "Loading...";
            yield return null;
        }


    }

    void Update() {
#if UNITY_EDITOR
        if (Input.GetKeyDown(KeyCode.Delete)) {
            // Wipes every saved key, including coins, levels and name. Values already in memory
            // stay until the next Start.
            PlayerPrefs.DeleteAll();
        } else if (Input.GetKeyDown(KeyCode.Insert)) { //测试用
            coinCount += 1000;
            PlayerPrefs.SetInt("coin", coinCount);
            coinText.text = string.Empty + coinCount;
        }
#endif
    }

}
