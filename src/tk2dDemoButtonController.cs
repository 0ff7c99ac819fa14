/*
 * Spins the object about the vertical axis at spinSpeed degrees per second; the three methods set
 * left, right or stopped.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour {
	float spinSpeed; // demo specific stuff
	
	void Update() {
		transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);
	}
	
	void SpinLeft() {
		spinSpeed = 4;
	}
	
	void SpinRight() {
		spinSpeed = -4;
	}
	
	void StopSpinning() {
		spinSpeed = 0;
	}
}
