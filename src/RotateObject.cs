/*
 * Spins the object about the z axis each physics step at rotateSpeed degrees per second, in the
 * negative direction for RIGHT.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {

	public float rotateSpeed = 100;
	public RotateType rotateType = RotateType.RIGHT;

	void FixedUpdate () {
		if (rotateType == RotateType.RIGHT) {
			transform.Rotate( Vector3.back * Time.fixedDeltaTime * rotateSpeed);
		} else {
			transform.Rotate( Vector3.forward * Time.fixedDeltaTime * rotateSpeed);
		}
	}
}
