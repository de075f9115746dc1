/*
 * Destroys its GameObject eTime seconds after Start, two by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class existTime : MonoBehaviour {
	public float eTime = 2;
	
	void Start () {
		Destroy (gameObject, eTime);
	}
}
