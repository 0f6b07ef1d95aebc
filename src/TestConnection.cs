/*
 * Runs as a gameplay test script: startTest waits for the "heroIdle" state and then runs the
 * Authentication group, whose one coroutine just yields once. Two helpers exercise CryptoAES, one
 * by a full round trip and one by decrypting a fixed ciphertext.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestConnection : GamePlayTestScript {

    public TestConnection() {

	}

	public override IEnumerator startTest () {
		yield return waitForState("heroIdle");
        startTestCaseGroup("Authentication");
		yield return StartCoroutine(testAuth1());
        endTestCaseGroup();
	}

	/// <summary>
	/// Round trip: the UTF-8 bytes are encrypted, turned into Base64 and back, then decrypted and
	/// decoded again. The test passes only if the key and IV pair restore the exact text.
	/// </summary>
	private IEnumerator testAESEncryption() {
		CryptoAES crypto = new CryptoAES("YOUR_AES_KEY", "YOUR_AES_IV");
		string message = "My message";
		byte[] encrypted = crypto.encrypt(System.Text.Encoding.UTF8.GetBytes(message));
		string encryptedBase64 = System.Convert.ToBase64String(encrypted);
		Debug.Log(string.Format("encrypted base64: {0}", encryptedBase64));
		byte[] e = System.Convert.FromBase64String(encryptedBase64);
		byte[] decrypted = crypto.decrypt(e);
		string decryptedUFT8 = System.Text.Encoding.UTF8.GetString(decrypted);
		Debug.Log(string.Format("decrypted utf8: {0}", decryptedUFT8));
		test(decryptedUFT8, message, "Decrypted failed");
		yield return null;
	}

	/// <summary>
	/// Decrypts a ciphertext that was not produced in this method, using the same key and IV. The
	/// UTF-8 result must equal the expected message exactly.
	/// </summary>
	private IEnumerator testDecryptServer() {
		CryptoAES crypto = new CryptoAES("YOUR_AES_KEY", "YOUR_AES_IV");
		string message = "some_message";
		string encryptedBase64 = "DEzddX22yt8lOoJlHIY7GQ==";
		byte[] e = System.Convert.FromBase64String(encryptedBase64);
		byte[] decrypted = crypto.decrypt(e);
		string decryptedUFT8 = System.Text.Encoding.UTF8.GetString(decrypted);
		Debug.Log(string.Format("decrypted utf8: {0}", decryptedUFT8));
		test(decryptedUFT8, message, "Decrypted failed");
		yield return null;
	}

	private IEnumerator testConnection1() {
		yield return null;
	}

	private IEnumerator testConnection2() {
		yield return null;
	}

	private IEnumerator testAuth1() {
		yield return null;
	}

}
