/*
 * Extension helpers for hex-encoding bytes, clearing and reparenting transforms, and waiting in a
 * coroutine for an NGUI tween to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public static class DCExtension
{
	public static string ToHex(this byte[] bytes, bool upperCase) {
		System.Text.StringBuilder result = new System.Text.StringBuilder(bytes.Length * 2);

		for (int i = 0; i < bytes.Length; i++)
			result.Append(bytes[i].ToString(upperCase ? "X2" : "x2"));

		return result.ToString();
	}

	public static void removeAllChildren(this Transform parent)
	{
		for (int i = parent.childCount - 1 ; i >= 0; --i)
		{
			UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	public static void removeAllChildren(this Transform parent, bool immediate)
	{
		if (!immediate) {
			for (int i = parent.childCount - 1 ; i >= 0; --i)
			{
				UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
			}
		}
		else {
			for (int i = parent.childCount - 1 ; i >= 0; --i)
			{
				// Counting down keeps each index valid while DestroyImmediate removes children
				// from the parent at once.
				UnityEngine.Object.DestroyImmediate(parent.GetChild(i).gameObject);
			}
		}
	}
	
	/// <summary>
	/// Places obj at the parent's origin.
	/// </summary>
	public static void placeIn(this GameObject obj, Transform parent) {
		placeIn(obj, parent, Vector3.zero);
	}

	public static void placeIn(this GameObject obj,Transform parent, Vector3 localPosition) {
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = localPosition;
	}

	public static IEnumerator waitTweener(this UITweener tween) {
		bool done = false;

		// The true argument adds the handler as a one-shot; the loop then yields one frame at a
		// time until it runs.
		EventDelegate.Add(tween.onFinished, delegate() {
			done = true;
		}, true);
		
		while (!done) yield return null;
	}
}
