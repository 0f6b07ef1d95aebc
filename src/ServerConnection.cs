/*
 * Performs raw HTTP requests with Unity's WWW inside coroutines and wraps each outcome in a
 * ConnectionData<T>. One sendRequest overload calls back when the request finishes. The other
 * returns the Coroutine and writes its result into a Hashtable under "response", so the caller
 * must yield on it before reading. Both reach toConnectionData. A transport error becomes
 * ConnectionError with a null code, a response that fails to parse becomes ParsingError with code
 * "0000", and any other response is what ConnectionData.json2Data parses from the text.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class ServerConnection : DCBase {
	public enum ErrorCode {
		OK,
		Unknown,
		ParsingError,
		ConnectionError,
		NoAccount,
		PassFail,
		TokenExpired,
		NeedUpdateClient,
	}

	#region singleton
	private static ServerConnection mInstance;

	public static ServerConnection instance {
		get {
			if (mInstance == null) {
				// The component lives on its own GameObject kept by DontDestroyOnLoad, so requests
				// in flight survive scene loads.
				GameObject g = new GameObject("Server Connection");
				mInstance = g.AddComponent<ServerConnection>();
				DontDestroyOnLoad(g);
			}
			
			return mInstance;
		}
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region public
	
	public static bool MatchErrorCode(int code, string strCode) {
		// Server codes arrive as strings. For example, 120201 matches "120201", while a null or
		// non-numeric string never matches anything.
		int intCode = -1;
		if (int.TryParse(strCode, out intCode)) {
			return code == intCode;
		} else {
			return false;
		}
	}
	
	public void sendRequest<T>(string url, WWWForm form, System.Action<ConnectionData<T>> callback) {
		StartCoroutine(_sendRequest(url, form, callback));
	}

	/// <summary>
	/// Nothing is written until the coroutine finishes. A null result makes the request's outcome
	/// discarded.
	/// </summary>
	public Coroutine sendRequest<T>(string url, WWWForm form, Hashtable result) {
		return StartCoroutine(_sendRequest<T>(url, form, result));
	}

	#endregion
	//////////////////////////////////////////////////////////////////////////
	
	//////////////////////////////////////////////////////////////////////////
	#region helper function
	private IEnumerator _sendRequest<T>(string url, WWWForm form, System.Action<ConnectionData<T>> callback) {
		WWW request;
		// Without a form, WWW sends a GET request. With a form, it posts the form's fields.
		if (form == null) {
			request = new WWW(url);
		} else {
			request = new WWW(url, form);
		}
		yield return request;

		// Success is judged only by an empty error string. Server-side failures inside a
		// well-formed response are left for ConnectionData's own code and message fields.
		if (string.IsNullOrEmpty(request.error)) {
			performCallback(ErrorCode.OK, request.text, callback);
		} else {
			performCallback<T>(ErrorCode.ConnectionError, request.error, callback);
		}
		yield return null;
	}

	private IEnumerator _sendRequest<T>(string url, WWWForm form, Hashtable result) {
		WWW request;
		if (form == null) {
			request = new WWW(url);
		} else {
			request = new WWW(url, form);
		}
		yield return request;

		if (result != null) {
			if (string.IsNullOrEmpty(request.error)) {
				result["response"] = toConnectionData<T>(ErrorCode.OK, request.text);
			} else {
				result["response"] = toConnectionData<T>(ErrorCode.ConnectionError, request.error);
			}
		}
	}
	
	private void performCallback<T>(ErrorCode errorCode, string result, System.Action<ConnectionData<T>> callback) {
		if (callback != null) {
			ConnectionData<T> connectionData = toConnectionData<T>(errorCode, result);
			callback(connectionData);
		}
	}

	private ConnectionData<T> toConnectionData<T>(ErrorCode errorCode, string text) {
		ConnectionData<T> connectionData = null;
		if (errorCode == ErrorCode.OK) {
			try {
				connectionData = ConnectionData<T>.json2Data(text);
			} catch (System.Exception e) {
				// Any exception from json2Data is turned into a ParsingError result carrying the
				// exception message, so callers always receive a ConnectionData object rather than
				// an exception.
				connectionData = new ConnectionData<T>();
				connectionData.errorCode = ErrorCode.ParsingError;
				connectionData.code = "0000";
				connectionData.errorMessage = e.Message;
			}
		} else {
			connectionData = new ConnectionData<T>();
			connectionData.errorCode = errorCode;
			connectionData.code = null;
			connectionData.errorMessage = text;
		}
		
		return connectionData;
	}
	#endregion
	//////////////////////////////////////////////////////////////////////////
}
