/*
 * Keeps two server-versioned data sets, localized strings and the smelt guide, in step with
 * encrypted copies in persistent storage. Each check method decrypts the stored copy to learn its
 * version, sends that version to the server, and either keeps the local copy on an empty reply or
 * decrypts, parses and stores the new reply. Both sets share one AES instance built in the private
 * constructor and reached through the singleton. getSmeltVersionData returns whatever the last
 * checkSmeltVersion callback stored, and null before one has run.
 */
using System;
using System.Collections;
using UnityEngine;

public class DownloadPostman {
    static private DownloadPostman mInstance;

    const string SCHEME_KEY = "<AES_KEY_PLACEHOLDER>";
    const string SCHEME_IV = "<AES_IV_PLACEHOLDER>";
    
    /// <summary>
    /// Holds the string data last handed to DCLocalization, so it is null until a check callback
    /// has run.
    /// </summary>
    StringVersionData _versionData ;
    SmeltVersionData _smeltVersionData ;
    CryptoAES _crypto ;

    private DownloadPostman() {
		_crypto = new CryptoAES(SCHEME_KEY,SCHEME_IV);
    }

    static public DownloadPostman instance {
        get {
            // The instance is created on first access and reused afterwards.
            if (mInstance == null) {
                mInstance = new DownloadPostman();
            }
            return mInstance;
        }
    }

	/// <summary>
	/// Only the stored copies are removed; the decoded fields in memory keep their current values.
	/// </summary>
	public void clearData() {
		DCIo.instance.removePersistentData("d_4");
		DCIo.instance.removePersistentData("d_5");
	}

    
    /// <summary>
    /// An empty reply reuses the local copy. versionData is null when nothing was stored, and
    /// reading its dictionary then throws.
    /// </summary>
    public void checkStringDictionaryVersion(Action onSuccess,APIPostman.OnFail onFail) {
		// 檢查本地字典，得知其Version
		DCIo io = DCIo.instance;
		var encrypted = io.readPersistentString("d_4");
		StringVersionData versionData = null;
		// The stored version is sent as is, so a copy at version 7 sends 7, while a missing or
		// unreadable copy sends -1 to ask for everything.
		int version;
		if(encrypted == null) {
			version = -1;
		} else {
			try {
				var localJson = decrypt(encrypted);
				versionData = JsonData<StringVersionData>.convertFromJson(localJson);
				version = versionData.version;
			} catch(Exception e) {
				Debug.LogError("[DownloadPostman] Parsing local string dictionary failed. ");
				Debug.LogError(e.Message);
				version = -1;
			}
		}

		Hashtable param = new Hashtable();
		param.Add("int version",version);
		// The current language is sent alongside the version in the same request.
		param.Add("string lang",DCLocalization.instance.currentLanguage);

		APIPostman.instance.send<string>("download/string",param,
			(response) => {
				var received = response.result;

				if(string.IsNullOrEmpty(received)) {
					_versionData = versionData;

					DCLocalization.instance.setDownloadDictionary(_versionData.dictionary);
					onSuccess();
				} else {
					// This decryption sits outside the try block, so a reply that is not valid
					// Base64 throws out of the callback instead of falling back to the local copy.
					var json = decrypt(received);
					try {
						_versionData = JsonData<StringVersionData>.convertFromJson(json);

						DCLocalization.instance.setDownloadDictionary(_versionData.dictionary);

						// The raw encrypted reply is stored only after it has parsed and been
						// applied.
						DCIo.instance.writePersistentString("d_4",received);
						Debug.Log("[DownloadPostman][checkStringDictionaryVersion] Update local dictionary success. " + _versionData.version);
						onSuccess();
					} catch(Exception e) {
						Debug.LogError("[DownloadPostman][checkStringDictionaryVersion] Parsing json failed");
						Debug.LogError(e.Message);

						// The fallback keeps the previous copy and applies it only when one was
						// read, then still reports success.
						_versionData = versionData;
						if(_versionData != null) {
							DCLocalization.instance.setDownloadDictionary(_versionData.dictionary);
						}
						onSuccess();
					}
				}
			},onFail);
    }

    public void checkSmeltVersion(Action onSuccess,APIPostman.OnFail onFail){
		// 檢查本地資料，得知其Version
		DCIo io = DCIo.instance;
		var encrypted = io.readPersistentString("d_5");
		SmeltVersionData clientData = null;
		int version;
		if(encrypted == null) {
			version = -1;
		} else {
			try {
				var localJson = decrypt(encrypted);
				clientData = JsonData<SmeltVersionData>.convertFromJson(localJson);
				version = clientData.version;
			} catch(Exception e) {
				Debug.LogError("[DownloadPostman] Parsing local smelt data failed. ");
				Debug.LogError(e.Message);
				version = -1;
			}
		}

		Hashtable param = new Hashtable();
		// Version -1 requests the full smelt guide.
		param.Add("int clientGuideVersion",version);

		APIPostman.instance.send<string>("smelt/getGuide",param,(response) => {
            var received = response.result;

            if(string.IsNullOrEmpty(received)) {
                // An empty reply keeps the local copy, which is null when nothing was stored or it
                // failed to parse.
                _smeltVersionData = clientData;
                onSuccess();
            } else {
                // As in the string check, bad Base64 throws here before the try block is reached.
                var json = decrypt(received);
                try {
                    _smeltVersionData = JsonData<SmeltVersionData>.convertFromJson(json);

                    DCIo.instance.writePersistentString("d_5",received);
                    Debug.Log("[DownloadPostman][checkSmeltVersion] Update local smelt data success. " + _smeltVersionData.version);
                    onSuccess();
                } catch(Exception e) {
                    Debug.LogError("[DownloadPostman][checkSmeltVersion] Parsing json failed");
                    Debug.LogError(e.Message);

                    // On a parse failure the previous data, which may be null, is kept and
                    // onSuccess is still called.
                    _smeltVersionData = clientData;
                    onSuccess();
                }
            }
		},onFail);
    }

    public SmeltVersionData getSmeltVersionData(){
        return _smeltVersionData;
    }

    /// <summary>
    /// The secret is Base64-decoded, decrypted with the shared AES instance and read as UTF-8 text.
    /// </summary>
    string decrypt(string secret){
		var ciphertext = Convert.FromBase64String(secret);
		
		var bComp = _crypto.decrypt(ciphertext);
		
		return System.Text.Encoding.UTF8.GetString(bComp);
	}
}
