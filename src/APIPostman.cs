/*
 * Sends authenticated game API requests as coroutines. Each call first gets a token from
 * Authentication (cached in memory or fetched), writes it into the caller's parameter table under
 * the typed key "string token", turns the table into a WWWForm and posts it to the base address
 * plus apiName. A TokenExpired reply clears the cached token, fetches a new one and retries once.
 * Any other non-OK reply, or a failed token fetch, goes to onFail with its error code, code and
 * message. The caller's Hashtable is changed by the added token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class APIPostman {
    static private APIPostman mInstance;

	public APIPostman() {
	}

    static public APIPostman instance {
        get {
            if (mInstance == null) {
                mInstance = new APIPostman();
            }
            return mInstance;
        }
    }

    public delegate void OnFail(ServerConnection.ErrorCode errorCode,string code,string errorMessage);

    /// <summary>
    /// 送出一個API的Request。
    /// </summary>
    /// <param name="apiName">API的名稱喔。</param>
    /// <param name="param">查詢的參數，需長得像"int clientVersion"或"string clientId"，不能只有"clientVersion"這樣。</param>
    /// <param name="onSuccess">處理成功回應的Delegate，有兩部分要注意: </param>
    /// <typeparam name="T">1. 泛型T，與回應資料結構相同，無法知道時填入objec即可。</typeparam>
    /// <param name="onFail">處理失敗回應的Delegate。</param>
    public void send<T>(string apiName,Hashtable param,Action<ConnectionData<T>> onSuccess,OnFail onFail) {
        // APIPostman has no StartCoroutine of its own, so the coroutine runs on ServerConnection.
        // send returns at once and results arrive only through onSuccess or onFail; a null
        // callback is skipped.
        ServerConnection.instance.StartCoroutine(_send<T>(apiName,param,onSuccess,onFail));
    }

    // ------------------------------------------------

    IEnumerator _send<T>(string apiName,Hashtable param,Action<ConnectionData<T>> onSuccess,OnFail onFail){
        var sc = ServerConnection.instance;
        var auth = Authentication.instance;

        // 向配合伺服器索取Token，如果已有就直接返回，沒有才會向Server索取。
        var tokenResult = new Hashtable();
        // requestToken puts its reply in tokenResult["response"] instead of returning it, since a
        // coroutine yields no value. This yield waits until that entry is filled.
        yield return auth.requestToken(tokenResult);

        var tokenResponse = tokenResult["response"] as ConnectionData<Dictionary<string,string>>;
        if(tokenResponse.errorCode == ServerConnection.ErrorCode.OK){
            
            // Overwrites any earlier token entry, so reusing the same table for a later call sends
            // the current token.
            param["string token"] = tokenResponse.result["token"];

            var firstRequestForm = hashToForm(param);

            var requestResult = new Hashtable();
            yield return sc.sendRequest<T>("https://game-server.example/" + apiName,firstRequestForm,requestResult);

            var requestResponse = requestResult["response"] as ConnectionData<T>;

            if(requestResponse.errorCode == ServerConnection.ErrorCode.OK) {

                if(onSuccess != null) onSuccess(requestResponse);

            } else if(requestResponse.errorCode == ServerConnection.ErrorCode.TokenExpired){
                
                // The cached token must be dropped first; otherwise requestToken would hand back
                // the same expired token without contacting the server.
                auth.clearToken();
                yield return auth.requestToken(tokenResult);

                tokenResponse = tokenResult["response"] as ConnectionData<Dictionary<string,string>>;
                if(tokenResponse.errorCode != ServerConnection.ErrorCode.OK){
                    if(onFail != null) onFail(tokenResponse.errorCode,tokenResponse.code,tokenResponse.errorMessage);
                    yield break;
                }

                param["string token"] = tokenResponse.result["token"];

                WWWForm retryForm = hashToForm(param);

                // Second and last attempt. If this also fails, even with TokenExpired again, the
                // error goes to onFail with no further retry.
                yield return sc.sendRequest<T>("https://game-server.example/" + apiName,retryForm,requestResult);

                requestResponse = requestResult["response"] as ConnectionData<T>;
                if(requestResponse.errorCode == ServerConnection.ErrorCode.OK) {

                    if(onSuccess != null) onSuccess(requestResponse);

                } else {

                    if(onFail != null) onFail(requestResponse.errorCode,requestResponse.code,requestResponse.errorMessage);

                }
            } else {

                if(onFail != null) onFail(requestResponse.errorCode,requestResponse.code,requestResponse.errorMessage);
            }


        } else {

            if(onFail != null) onFail(tokenResponse.errorCode,tokenResponse.code,tokenResponse.errorMessage);

        }
        yield return null;
    }

    /// <summary>
    /// 待Hash表用來送出API Request。格式為"[int or string] paramName"可以把type資訊放進字串開頭中括號，我們直接把hash表送出去所以需要特殊的格式。
    /// </summary>
    /// <returns>The to form.</returns>
    /// <param name="param">Parameter.</param>
    private WWWForm hashToForm(Hashtable param) {
        if(param == null) {
            return null;
        }

        WWWForm postForm = new WWWForm ( ) ;

        string key;
        string[] keys;
		foreach( DictionaryEntry entry in param ) {
			key = entry.Key as string;
            // Each key must be "type name" with one space. "int version" with value 3 becomes the
            // field version=3, and "string token" becomes a string field named token. A key like
            // "clientVersion" splits into one part and is skipped with a warning, as is any type
            // other than int or string.
            keys = key.Split(' ');
            if (keys.Length == 2) {
                if(keys[0] == "int") {
                    // The value must be a boxed int; any other boxed type makes this unboxing cast
                    // throw.
                    postForm.AddField( keys[1] , (int)entry.Value ) ;
                } else if(keys[0] == "string") {
                    postForm.AddField( keys[1] , entry.Value as string ) ;
                } else {
                    Debug.LogWarning("[APIPostman] Unexpected param type: " + keys[0]);
                }
            } else {
                Debug.LogWarning("[APIPostman] Cannot split param correctly. " + keys.Length);
            }
		}

		return postForm;
    }
}
