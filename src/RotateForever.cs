/*
 * Spins the object about its z axis by force degrees per second each frame until stop removes this
 * component.
 */
using UnityEngine;

public class RotateForever : DCBase {
	public float force = -50f;

	public void stop(){
		Destroy(this);
	}

	void Update(){
		transform.Rotate(0f, 0f, Time.deltaTime * force);
	}
}
