/*
 * Reports whether the device is strong, caching the answer in PlayerPrefs; the first call stores
 * and returns true.
 */
using UnityEngine;

public class DCDevice : DCBase
{
	public static bool isStrongDevice() {
		if (PlayerPrefs.HasKey("isStrongDevice")) {
			return PlayerPrefs.GetInt("isStrongDevice") > 0 ? true : false;
		}

		bool result = true;
		PlayerPrefs.SetInt("isStrongDevice", result ? 1 : 0);

		return result;
	}
}
