/*
 * Keeps the chessman dictionary in step with the server. The dictionary is stored locally as the
 * server's encrypted base64 text under "d_3" and is AES-decrypted only when read.
 * checkChessmanDictionaryVersion sends the local version, or -1 when nothing usable is stored, to
 * chess/getInfo. An empty reply keeps the local copy, while a non-empty one is parsed, cached and
 * saved. getDictionary returns the cached copy and loads it from storage when nothing is cached
 * yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChessPostman {
    static private ChessPostman mInstance;

    const string SCHEME_KEY = "<AES_KEY_PLACEHOLDER>";
    const string SCHEME_IV = "<AES_IV_PLACEHOLDER>";
    
	private ChessmanVersionData _versionData ;
    private CryptoAES _crypto ;

    private ChessPostman() {
		_crypto = new CryptoAES(SCHEME_KEY,SCHEME_IV);
    }

    static public ChessPostman instance {
        get {
            if (mInstance == null) {
                mInstance = new ChessPostman();
            }
            return mInstance;
        }
    }

	public void clearDictionary() {
		DCIo.instance.removePersistentData("d_3");
	}

	public void checkChessmanDictionaryVersion(Action onSuccess,APIPostman.OnFail onFail) {
		// 檢查本地字典，得知其Version
		DCIo io = DCIo.instance;

		var encryptedJson = io.readPersistentString("d_3");
		ChessmanVersionData versionData = null;
		int version;
		// A missing or unreadable local copy is reported to the server as version -1.
		if(encryptedJson == null) {
			version = -1;
		} else {
			try {
				var localJson = decrypt(encryptedJson);
				versionData = JsonData<ChessmanVersionData>.convertFromJson(localJson);
				version = versionData.version;
			} catch(Exception e) {
				Debug.LogError("[ChessPostman] Parsing local chessman dictionary failed. ");
				Debug.LogError(e.Message);
				version = -1;
			}
		}

		Hashtable param = new Hashtable();
		param.Add("int version",version);

		APIPostman.instance.send<string>("chess/getInfo",param,
			(response) => {
				var encrypted = response.result;

				// An empty result means there is nothing new, so the local copy parsed above
				// becomes the cache.
				if(string.IsNullOrEmpty(encrypted)) {

					_versionData = versionData;
					onSuccess();

				} else {

					// onSuccess runs in every branch. If the new data cannot be parsed, the
					// previously stored copy is kept instead.
					if(updateLocalDictionary(encrypted)) {
						onSuccess();
					} else {
						_versionData = versionData;
						onSuccess();
					}

				}
			},onFail);
    }

    public Dictionary<string,ChessmanData> getDictionary() {
        // A scene started on its own, with no sign-in in this run, reads the copy that the last
        // sign-in saved.
        if(_versionData == null) {
            var encryptedJson = DCIo.instance.readPersistentString("d_3");
            if(encryptedJson != null) {
                _versionData = JsonData<ChessmanVersionData>.convertFromJson(decrypt(encryptedJson));
            }
        }
        if(_versionData != null) {
            return _versionData.dictionary;
        } else {
            return null;
        }
    }

	// Private Function //////////////////////////////////////////

	/// <summary>
	/// 依照傳輸資料更新本地的圖鑑資料，全量覆蓋
	/// </summary>
	/// <returns><c>true</c>, if local dictionary was updated, <c>false</c> otherwise.</returns>
	/// <param name="encryptedJson">Encrypted json.</param>
	bool updateLocalDictionary(string encryptedJson) {
		var json = decrypt(encryptedJson);
		try {
			_versionData = JsonData<ChessmanVersionData>.convertFromJson(json);
		} catch(Exception e) {
			Debug.LogError("[ChessPostman][updateLocalDictionary] Parsing json failed");
			Debug.LogError(e.Message);

			return false;
		}

		// 直接把資料寫入
		DCIo.instance.writePersistentString("d_3",encryptedJson);

		Debug.Log("[ChessPostman][updateLocalDictionary] Update local dictionary success. " + _versionData.version);
		return true;
	}

    string decrypt(string secret){
		// Base64 text to bytes, then AES-decrypt, then read as UTF-8 JSON.
		var ciphertext = Convert.FromBase64String(secret);
		
		var bComp = _crypto.decrypt(ciphertext);
		
		return System.Text.Encoding.UTF8.GetString(bComp);
	}
}
