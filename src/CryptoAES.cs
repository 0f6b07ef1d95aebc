/*
 * Encrypts and decrypts byte arrays with a Rijndael cipher whose key and IV are the MD5 digests of
 * two caller-supplied strings, so any string length gives a 16-byte key and a 16-byte IV. Both
 * directions push the input byte by byte through a BinaryWriter into a CryptoStream that writes
 * into a MemoryStream. The buffer is read only after the streams are closed.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class CryptoAES
{
	RijndaelManaged aesAlgorithm;

	public CryptoAES (string k, string iv)
	{
		// MD5 always yields 16 bytes, so "a" and a long passphrase both give a 128-bit key.
		byte[] key = encodeMd5 (System.Text.Encoding.UTF8.GetBytes (k));
		byte[] IV = encodeMd5 (System.Text.Encoding.UTF8.GetBytes (iv));

		aesAlgorithm = new RijndaelManaged ();
		aesAlgorithm.Key = key;
		aesAlgorithm.IV = IV;
	}
	
	public byte[] encrypt (byte[] plainText)
	{
		byte[] result = null;
		ICryptoTransform encryptor = aesAlgorithm.CreateEncryptor (aesAlgorithm.Key, aesAlgorithm.IV);
		
		MemoryStream memoryStream = new MemoryStream ();
		CryptoStream cryptoStream = new CryptoStream (memoryStream, encryptor, CryptoStreamMode.Write);
		
		BinaryWriter writer = new BinaryWriter (cryptoStream, Encoding.UTF8);
		for (int i=0; i<plainText.Length; i++)
		{
			writer.Write (plainText [i]);
		}
		writer.Close ();
		// Closing is what flushes the final padded block; reading the buffer before this would
		// drop the last block.
		cryptoStream.Close ();
		// MemoryStream.ToArray still returns the contents after the stream is closed, which this
		// order depends on.
		result = memoryStream.ToArray ();
		memoryStream.Close ();
		
		return result;
	}
	
	public byte[] decrypt (byte[] cypherText)
	{
		byte[] result = null;
		ICryptoTransform decryptor = aesAlgorithm.CreateDecryptor (aesAlgorithm.Key, aesAlgorithm.IV);
		
		MemoryStream memoryStream = new MemoryStream ();
		CryptoStream cryptoStream = new CryptoStream (memoryStream, decryptor, CryptoStreamMode.Write);
		
		BinaryWriter writer = new BinaryWriter (cryptoStream, Encoding.UTF8);
		for (int i=0; i<cypherText.Length; i++)
		{
			writer.Write (cypherText [i]);
		}
		writer.Close ();
		// On decryption the padding is checked here, so a wrong key or damaged input can throw at
		// Close rather than while writing.
		cryptoStream.Close ();
		result = memoryStream.ToArray ();
		memoryStream.Close ();
		
		return result;
	}

	private byte[] encodeMd5( byte[] inputBytes ){
		byte[] outputBytes = null;
	
		MD5 md5 = MD5.Create();
		outputBytes = md5.ComputeHash(inputBytes);
		
		return outputBytes;
	}
}
