/*
 * On entering its animator state, plays the sound named str through soundResources on the object
 * tagged "gameManage", with gl as a percent chance.
 */
using UnityEngine;

public class sound : StateMachineBehaviour {

	public string str;

    /// <summary>
    /// 概率
    /// </summary>
	public float gl = 100;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)	{

        // gl 30 plays the sound on roughly 30% of state entries.
        if (gl > Random.Range(0, 100)) {

            soundResources soundres = GameObject.FindGameObjectWithTag("gameManage").GetComponent<soundResources>();

            soundres.play(str);
        }

	}

}
