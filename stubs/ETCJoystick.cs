// A stand-in for the joystick of a third-party touch-controls package that no registry serves.
// Each frame it moves the transform it controls along the stick at tmSpeed units a second; the
// host holds the stick.
using UnityEngine;

public class ETCJoystick : MonoBehaviour {
	public float tmSpeed;
	public Transform controlled;
	public Vector2 stick;

	void Update () {
		controlled.position += new Vector3 (stick.x, 0, stick.y) * tmSpeed * Time.deltaTime;
	}
}
