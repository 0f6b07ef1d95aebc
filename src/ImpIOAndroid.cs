/*
 * Stores encrypted text files under Application.persistentDataPath. Each logical path becomes the
 * hex MD5 of its UTF-8 bytes, so one path always maps to the same file name. Writes go text,
 * UTF-8, AES, Base64, file, and reads reverse that chain. JSON data goes through JsonData<T>.
 */
using System;
using System.IO;
using UnityEngine;
using JsonFx.Json;
using System.Security.Cryptography;
using System.Text;

public class ImpIOAndroid : IIO
{
	CryptoAES crypto;
	
	// security keys
	string aeskey="<AES_KEY>";
	string aesIv="<AES_IV>";
	
	public ImpIOAndroid()
	{
		crypto = new CryptoAES(aeskey, aesIv);
	}
	
	public void removePersistentData( DCIo io, string filepath ){
		string fullpath = Path.Combine(Application.persistentDataPath, toPrivacy(filepath));
		// File.Delete does not throw when the file is absent.
		File.Delete(fullpath);
	}
	
	public T readPersistentData<T>(DCIo io, string filepath) where T : JsonData<T>
	{
		string fullpath = Path.Combine(Application.persistentDataPath, toPrivacy(filepath));
		// A missing file gives null instead of an exception. Only the JSON conversion is inside
		// the try, so Base64 or decryption failures reach the caller.
		if (File.Exists(fullpath))
		{
			string content = File.ReadAllText(fullpath);
			string message = decrypt(content);
			try {
				return JsonData<T>.convertFromJson(message);
			}
			catch (Exception e) {
				Debug.LogError("[DCIo][readPersistentData] Parsing json failed. " + e.Message);
				return null;
			}
		}
		else
		{
			return null;
		}
	}
	
	public string readPersistentString(DCIo io, string filepath)
	{
		string fullpath = Path.Combine(Application.persistentDataPath, toPrivacy(filepath));
		if (File.Exists(fullpath))
		{
			string content = File.ReadAllText(fullpath);
			return decrypt(content);
		}
		else
		{
			return null;
		}
	}
	
	public void writePersistentData<T>(DCIo io, string filepath, JsonData<T> data)
	{
		string fullpath = Path.Combine(Application.persistentDataPath, toPrivacy(filepath));
		string json = data.toJson();
		string message = encrypt(json);
		File.WriteAllText(fullpath, message);
	}
	
	public void writePersistentString(DCIo io, string filepath, string message)
	{
		string fullpath = Path.Combine(Application.persistentDataPath, toPrivacy(filepath));
		File.WriteAllText(fullpath, encrypt(message));
	}
	
	public string toPrivacy(string path)
	{
		System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
    	byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(path));
    	return DCExtension.ToHex(hash, false);
	}
	
	public string encrypt(string message)
	{
		byte[] bytes = crypto.encrypt(Encoding.UTF8.GetBytes(message));
		string base64 = Convert.ToBase64String(bytes);
		return base64;
	}
	
    public string decrypt(string secret)
	{
		// Expects the Base64 text that encrypt produced; input that is not Base64 throws
		// FormatException.
		byte[] base64Data = Convert.FromBase64String(secret);
		byte[] encryptedBytes = crypto.decrypt(base64Data);
		string msg = Encoding.UTF8.GetString(encryptedBytes);
		return msg;
	}
			
	~ImpIOAndroid()
	{
		crypto = null;
	}
}
