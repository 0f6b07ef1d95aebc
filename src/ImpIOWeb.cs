/*
 * Implements IIO on Unity PlayerPrefs. Each file path becomes a hex MD5 key, and each stored value
 * is UTF-8 encoded, AES-encrypted and Base64-encoded. Reads undo these steps in reverse order, and
 * JsonData results are parsed from the recovered text. Every write or delete calls
 * PlayerPrefs.Save so the change is flushed straight away.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ImpIOWeb : IIO {
	/// <summary>
	/// Built once in the constructor from the key and IV fields, and shared by encrypt and decrypt.
	/// </summary>
	private CryptoAES crypto;
	private string aeskey = "AES_KEY_PLACEHOLDER";
	private string aesIv = "AES_IV_PLACEHOLDER";

	public ImpIOWeb() {
		crypto = new CryptoAES(aeskey, aesIv);
	}

	public void removePersistentData(DCIo io, string filepath) {
		string key = toPrivacy(filepath);
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}

	public T readPersistentData<T>(DCIo io, string filepath) where T : JsonData<T> {
		string key = toPrivacy(filepath);
		if (PlayerPrefs.HasKey(key)) {
			string secret = PlayerPrefs.GetString(key);
			string json = decrypt(secret);
			try {
				// A JSON parse failure is logged and returns null, the same result as a missing
				// key. Only parsing is caught here; Base64 or decryption errors reach the caller.
				return JsonData<T>.convertFromJson(json);
			} catch (Exception e) {
				Debug.LogError("[DCIo][readPersistentData] Parsing json failed. " + e.Message);
				return null;
			}
		}
		return null;
	}

	public string readPersistentString(DCIo io, string filepath) {
		string key = toPrivacy(filepath);
		if (PlayerPrefs.HasKey(key)) {
			string secret = PlayerPrefs.GetString(key);
			return decrypt(secret);
		}
		return null;
	}

	public void writePersistentData<T>(DCIo io, string filepath, JsonData<T> data) {
		string key = toPrivacy(filepath);
		string json = data.toJson();
		PlayerPrefs.SetString(key, encrypt(json));
		PlayerPrefs.Save();
	}

	public void writePersistentString(DCIo io, string filepath, string message) {
		string key = toPrivacy(filepath);
		PlayerPrefs.SetString(key, encrypt(message));
		PlayerPrefs.Save();
	}

	public string toPrivacy(string path) {
		MD5 md5 = MD5.Create();
		byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(path));
		// The same path always hashes to the same fixed-length key, so reads find what writes
		// stored, and the path text itself is not used as the key name.
		return DCExtension.ToHex(hash, false);
	}

	public string encrypt(string message) {
		byte[] encrypted = crypto.encrypt(Encoding.UTF8.GetBytes(message));
		string secret = Convert.ToBase64String(encrypted);
		return secret;
	}

	public string decrypt(string secret) {
		byte[] encrypted = Convert.FromBase64String(secret);
		byte[] decrypted = crypto.decrypt(encrypted);
		string message = Encoding.UTF8.GetString(decrypted);
		return message;
	}

	~ImpIOWeb() {
		crypto = null;
	}
}
