/*
 * Spawns and counts the player's group of creatures, each following this transform. begin reads
 * the saved level and speedLevel, so zombieObj must be filled first. The count rescales
 * targetPoints, and reaching zero hides jiantou and reports a loss.
 */
using UnityEngine;

public class player : MonoBehaviour {

	public float[] speedLevel;

	public int zombieCount;

	public Texture zombieColor;

	public Transform targetPoints;

	public GameObject jiantou;

	[HideInInspector] public GameObject[] zombieObj;

	public ETCJoystick etc;

	int zombieCountTemp;

	int level;

	private int zombieNum;

	public void begin () {

		level = PlayerPrefs.GetInt("level");

		// Caps level so the random prefab pick stays inside zombieObj.
		if (level > zombieObj.Length) {
			level = zombieObj.Length;
		}

		// Eleven entries cover saved speed levels 0 to 10.
		speedLevel = new float[11];
		speedLevel[0] = 4;
		speedLevel[1] = 5.3f;
		speedLevel[2] = 7.2f;
		speedLevel[3] = 7.9f;
		speedLevel[4] = 8.2f;
		speedLevel[5] = 8.5f;
		speedLevel[6] = 8.8f;
		speedLevel[7] = 9.1f;
		speedLevel[8] = 9.4f;
		speedLevel[9] = 9.7f;
		speedLevel[10] = 10;
		
		etc.tmSpeed = speedLevel[PlayerPrefs.GetInt("speedLevel")];
		for (int i = 0; i < zombieCount; i++) {
			createZombie ();
		}

        scaleCheck();

    }

    public void zombieAdd() {
        zombieCountTemp++;

        scaleCheck();
    }

    public void zombieDown() {
        zombieCountTemp--;

        scaleCheck();




        if (zombieCountTemp <= 0) {
            jiantou.SetActive(false);

            GameObject.FindGameObjectWithTag("gameManage").GetComponent<gameManage>().gameLose();

        }
    }

    void scaleCheck() {

        // Integer division makes the scale step in whole units, e.g. 9 creatures give 1, 10 give 2
        // and 25 give 3.
        float value = 1 + zombieCountTemp / 10;

        targetPoints.localScale = new Vector3(value, value, value);

    }

	public void addZombie(){
		createZombie ();
        scaleCheck();
    }

	void createZombie(){
		
		// The integer Random.Range excludes level, so level 3 picks among prefabs 0 to 2.
		zombie temp = Instantiate(zombieObj[Random.Range(0,level)], transform.position, Quaternion.identity).GetComponent<zombie>();
		temp.target = transform;
		temp.body.material.mainTexture = zombieColor;
		temp.isPlayer = true;
		temp.zombieObj = zombieObj;
		temp.level = level;
		zombieCountTemp++;

		temp.cpz.agent.speed = speedLevel[PlayerPrefs.GetInt("speedLevel")];

		
	}


}
