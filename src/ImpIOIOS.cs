/*
 * Implements the IIO storage interface with hashed file names and AES-plus-Base64 text helpers.
 * The file name is the hex MD5 of the logical path's UTF-8 bytes under
 * Application.persistentDataPath.
 */
using System;
using System.IO;
using UnityEngine;
using JsonFx.Json;
using System.Security.Cryptography;
using System.Text;

public class ImpIOIOS : IIO
{
    CryptoAES crypto;
    string aeskey="<AES_KEY>";
	string aesIv="<AES_IV>";

    public ImpIOIOS()
	{
		crypto = new CryptoAES(aeskey, aesIv);
	}
	
	public void removePersistentData( DCIo io, string filepath ){
		string fullpath = Path.Combine(Application.persistentDataPath, toPrivacy(filepath));
		// Deletes the file under its hashed name, so callers pass the same logical path they would
		// use to write it.
		File.Delete(fullpath);
	}
	
	public T readPersistentData<T>(DCIo io, string filepath) where T : JsonData<T>
	{
		return null;
	}
	
	public string readPersistentString(DCIo io, string filepath)
	{
		return null;
	}
	
	public void writePersistentData<T>(DCIo io, string filepath, JsonData<T> data)
	{
	}
	
	public void writePersistentString(DCIo io, string filepath, string message)
	{
	}

	public string toPrivacy(string path)
	{
		System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
    	byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(path));
    	return DCExtension.ToHex(hash, false);
	}
	
	public string encrypt(string message)
	{
		// Encrypts the UTF-8 bytes with AES and carries the result as Base64 so it can be stored
		// as text.
		byte[] bytes = crypto.encrypt(Encoding.UTF8.GetBytes(message));
		string base64 = Convert.ToBase64String(bytes);
		return base64;
	}
	
    public string decrypt(string secret)
	{
		// Reverses encrypt: Base64 to bytes, AES decrypt, then UTF-8 text.
		byte[] base64Data = Convert.FromBase64String(secret);
		byte[] encryptedBytes = crypto.decrypt(base64Data);
		string msg = Encoding.UTF8.GetString(encryptedBytes);
		return msg;
	}
			
	~ImpIOIOS()
	{
		crypto = null;
	}
}
