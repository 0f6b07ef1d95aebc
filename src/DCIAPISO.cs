/*
 * Declares an empty DCBase subclass that adds no members or behaviour.
 */
using UnityEngine;
using WokSDK;
using JsonFx.Json;

public class DCIAPISO : DCBase {
	public DCIAPISO() {
	}
}
