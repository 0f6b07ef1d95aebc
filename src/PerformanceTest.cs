/*
 * Holds a prefab array and two log helpers whose calls are dropped at compile time unless DC_DEBUG
 * or SERVER_DEBUG is defined.
 */
using UnityEngine;
using System.Diagnostics;

public class PerformanceTest : DCBase
{
	public GameObject[] prefabs;

	void Start()
	{
	}

	[Conditional("DC_DEBUG")]
	private void testDebug()
	{
		UnityEngine.Debug.LogWarning("TEST");
	}

	[Conditional("SERVER_DEBUG")]
	private void testServerDebug()
	{
		UnityEngine.Debug.LogWarning("Server debug");
	}
}
