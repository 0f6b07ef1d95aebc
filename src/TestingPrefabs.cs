/*
 * Exposes a public GameObject field for a dialog controller prefab.
 */
using UnityEngine;

public class TestingPrefabs : DCBase {
	public GameObject dialogControllerPrefab;
}
