/*
 * Keeps the account key in DCIo persistent storage under "d_0". On the first request it makes a
 * random GUID client id, stores it encrypted in PlayerPrefs under a toPrivacy-derived name, and
 * always returns it decrypted.
 */
using System;
using UnityEngine;

public class ImpAuthAndroid : IAuth {

	#region IAuth implementation

	public string getKey ()
	{
		return DCIo.instance.readPersistentString("d_0");
	}

	public void saveKey (string key)
	{
		DCIo.instance.writePersistentString("d_0",key);
	}
	
	public void removeKey ()
	{
		DCIo.instance.removePersistentData("d_0");
	}
	
	public string getClientId ()
	{
		var id = DCIo.instance.toPrivacy("d_1");
		if(!PlayerPrefs.HasKey(id)) {
			string guid = Guid.NewGuid().ToString();
			PlayerPrefs.SetString(id,DCIo.instance.encrypt(guid));
		}
		return DCIo.instance.decrypt(PlayerPrefs.GetString(id)); 
	}

	#endregion


}
