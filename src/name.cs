/*
 * Gives a child TextMesh named "nameText" a random colour from colorList and the text nameText,
 * then keeps this label following parentObj each physics step until parentObj is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class name : MonoBehaviour {

	public Transform parentObj;
	public string nameText;
	public List<Color> colorList = new List<Color>();
	// Use this for initialization
	void Start () {
		transform.Find("nameText").gameObject.GetComponent<TextMesh>().color = colorList[Random.Range(0,colorList.Count)];
		transform.Find("nameText").gameObject.GetComponent<TextMesh>().text = string.Empty + nameText;
	}
	
	void FixedUpdate () {
		if (parentObj) {

			// The label sits behind the parent by half its z scale, e.g. a parent scale of 2 on z
			// puts it one unit lower on z.
			transform.position = new Vector3 (parentObj.position.x, parentObj.position.y, parentObj.position.z-parentObj.localScale.z/2);
		
		} else {
			// Unity's null check is false once parentObj is destroyed, so the label removes itself
			// with its owner.
			Destroy(gameObject);
		}
	}
}
