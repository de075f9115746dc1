/*
 * Loads a clip named by play from Resources under "sounds/" and plays it on this object's
 * AudioSource, adding one when none exists.
 */
using UnityEngine;

public class soundResources : MonoBehaviour {

	private AudioClip clip;
	void Start () {



	}

	// Update is called once per frame
    void Update () {
        
	}

	public void play(string str) {

		clip = Resources.Load("sounds/"+str, typeof(AudioClip)) as AudioClip;

		PlayAudioClip();
	}


	public void PlayAudioClip()
	{
		if (clip == null) {
			Debug.LogError ("1");
			return;
		}

		AudioSource asc = this.gameObject.GetComponent<AudioSource> ();

		if (asc == null ) {
			
			asc = this.gameObject.AddComponent<AudioSource>();
		}

		// Each play swaps the clip on the one source, so a new sound stops whatever was playing.
		asc.clip = clip;
		asc.Play();

	}

}
