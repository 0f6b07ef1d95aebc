/*
 * Turns off multi-touch and requests 60 frames per second on startup.
 */
using UnityEngine;

public class InitEnvironment : MonoBehaviour
{
	
	void Awake()
	{
		Input.multiTouchEnabled = false;
		Application.targetFrameRate = 60;
	}
}
