/*
 * Manages the player's identity with the game server. The account key and client id are kept
 * through an IAuth implementation, a session token is cached in memory, and downloaded server
 * settings supply the clock for getNow. requestToken answers from the cached token when there is
 * one and reports NoAccount when no key is stored. Otherwise it posts the key, client id,
 * time-based pass and client version, then caches the returned token. createAccount and
 * requestTransfer store a new key, and all network calls run through ServerConnection and report
 * back through callbacks or a result table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Authentication {
    public enum ErrorCode {
        TransferCodeIsNotValid = 202,
        TransferIdNotFound = 203,
        TransferCodeCooldown = 301
    }

    const string baseURL = "https://game-server.example/";
    const string CLIENT_VERSION = "1.0.3";

    static Authentication mInstance;

    string _token;
    IAuth implement;
    ServerSettingData serverSettings;

    private Authentication() {
        _token = null;
        implement = new ImpAuthAndroid();
    }

	// public static method ////////////////////////////////////////////////////////

    public static Authentication instance {
        get {
            if (mInstance == null) {
                mInstance = new Authentication();
            }
            return mInstance;
        }
    }

    public void requestServerSetting(Action<ServerSettingData> onSuccess,APIPostman.OnFail onFail) {
        var api = baseURL + "checkServerConfig" ;

        WWWForm postForm = new WWWForm ( ) ;
        postForm.AddField( "clientVersion" , CLIENT_VERSION );

        ServerConnection.instance.sendRequest(api,postForm,
            (ConnectionData<ServerSettingData> response) => {
                if(response.errorCode == ServerConnection.ErrorCode.OK) {

                    // initAfterDownload runs before the settings are stored, so getServerSetting
                    // and getNow only see settings that went through it.
                    response.result.initAfterDownload();

                    serverSettings = response.result;
                
                    if(onSuccess != null) onSuccess(serverSettings);

                } else {
                    if(onFail != null) onFail(response.errorCode,response.code,response.errorMessage);
                }
            });
    }

    /// <summary>
    /// 取得已下載的ServerSetting
    /// </summary>
    public ServerSettingData getServerSetting() {
        return serverSettings;
    }

    public DateTime getNow() {
        // Until requestServerSetting has succeeded, the device's own UTC clock is used.
        if(serverSettings == null) {
            return System.DateTime.UtcNow;
        } else {
            return serverSettings.getNow();
        }
    }

    /// <summary>
    /// 清除所有玩家存下來的核心資訊，特殊情況才會使用。
    /// </summary>
    public void reset() {
        _token = null;
        // Also deletes the persisted key, so afterwards isAccountExist returns false and
        // requestToken reports NoAccount.
        implement.removeKey();
    }

    public void clearToken() {
        _token = null;
    }

    /// <summary>
    /// 檢查是否有帳號已存，要先呼叫過這函數判斷要執行createAccount還是requestToken
    /// </summary>
    /// <returns><c>true</c>, if account exist was ised, <c>false</c> otherwise.</returns>
    public bool isAccountExist() {
        return getKey() != null;
    }

    public Coroutine requestToken(Hashtable result) {
        return ServerConnection.instance.StartCoroutine(_requestToken(result));
    }

    IEnumerator _requestToken(Hashtable result) {
        ConnectionData<Dictionary<string,string>> response = new ConnectionData<Dictionary<string, string>>();

        // A cached token is answered with a locally built OK response and no network call.
        if(_token != null) {
            response.errorCode = ServerConnection.ErrorCode.OK;
            response.result = new Dictionary<string, string>();
            response.result["token"] = _token;

            result["response"] = response;

            yield break;
        }

        // With no stored key, NoAccount is reported without contacting the server.
        if(getKey() == null) {
            response.errorCode = ServerConnection.ErrorCode.NoAccount;

            result["response"] = response;

            yield break;
        }

        WWWForm postForm = getTokenForm ();

        // baseURL already ends in '/', so Path.Combine appends the name with no extra separator.
        string url = Path.Combine(baseURL,"requestToken");

        Hashtable requestResult = new Hashtable();
        yield return ServerConnection.instance.sendRequest<Dictionary<string,string>>(url,postForm,requestResult);

        response = requestResult["response"] as ConnectionData<Dictionary<string,string>>;

        // Only a successful reply is cached. On failure _token stays null and the error response
        // is passed through as received.
        if(response.errorCode == ServerConnection.ErrorCode.OK) {
            Dictionary<string,string> info = response.result;
            _token = info["token"];
        }

        result["response"] = response;
        yield return null;
    }

    public void createAccount(string playerName,string loginKey,Action onSuccess,APIPostman.OnFail onFail) {
        // Despite its name this handles both outcomes. On OK the key is persisted and the token
        // cached, so the next requestToken needs no network call.
        Action<ConnectionData<Dictionary<string,string>>> localFail = (response) => {
            if(response.errorCode == ServerConnection.ErrorCode.OK) {
                string key = response.result["key"];
				string token = response.result["token"];
				saveKey(key);
				_token = token;

				onSuccess();
			} else {
				onFail(response.errorCode,response.code,response.errorMessage);
			}
        };

        WWWForm postForm = new WWWForm ( ) ;
        postForm.AddField( "playerName" , playerName );
        postForm.AddField( "pass" , getPass() );
        postForm.AddField( "clientId" , getClientId() ) ;  
        postForm.AddField( "clientVersion" , CLIENT_VERSION );
        postForm.AddField( "loginKey" , loginKey );

        var url = Path.Combine(baseURL,"createAccount");

        ServerConnection.instance.sendRequest(url,postForm,localFail);
    }

    public void requestTransferCode(Action onSuccess,APIPostman.OnFail onFail) {
        Hashtable param = new Hashtable();
        // Unlike the other calls here, this goes through APIPostman and so needs a valid token. On
        // success the message data is refreshed before onSuccess runs.
        APIPostman.instance.send<string>("requestSendTransferCode",param,
            (response) => {
                MessagePostman.instance.forceRefreshMessageData();
                if(onSuccess != null) onSuccess();
        },onFail);
    }

    public void requestTransfer(string displayId,string transferCode,Action<string> onSuccess,APIPostman.OnFail onFail) {
        var url = Path.Combine(baseURL,"requestTransfer");

        WWWForm postForm = new WWWForm ( ) ;
        postForm.AddField( "displayId" , displayId );
        postForm.AddField( "transferCode" , transferCode ) ;  
        postForm.AddField( "pass" , getPass() ) ;  
        postForm.AddField( "clientId" , getClientId() ) ;  

        ServerConnection.instance.sendRequest<Dictionary<string,object>>(url,postForm,
            (response) => {
                if(response.errorCode == ServerConnection.ErrorCode.OK) {
                    Dictionary<string,object> info = response.result;

                    var key = info["key"] as string;
                    
                    // info["displayId"] must be a boxed int for this cast.
                    var displayIdFormat = PlayerData.getDisplayId((int)info["displayId"]);

                    // Order matters. reset wipes the token and the old key, and the next two calls
                    // drop locally stored data, including the chess dictionary. Only then is the
                    // new key saved, since reset would erase it if it were saved earlier.
                    reset();
                    DCIo.instance.removePersistentData("d_2");
                    ChessPostman.instance.clearDictionary();
                    
                    saveKey(key);
                    
                    onSuccess(displayIdFormat);
                } else {
                    if(onFail != null) onFail(response.errorCode,response.code,response.errorMessage);
                }
            });
    }

    public string getClientId() {
        return implement.getClientId();
    }

    string getKey() {
        return implement.getKey();
    }

    void saveKey(string key) {
        implement.saveKey(key);
    }

    /// <summary>
    /// getPass是獲得pass字串，格式為"timeNode,timeNode2,timeNode3"。是作為前1800秒、前後1800秒共3個時間點的計算結果取出
    /// 為了避免Server與Client間時間同步問題。
    /// </summary>
    /// <returns>The pass.</returns>
    public string getPass() {
        System.DateTime epoch = new System.DateTime(1970,1,1,0,0,0,0);
        System.TimeSpan pastMillis = System.DateTime.UtcNow - epoch;

        // margin is 30 minutes in milliseconds (1,800,000), and dividing by it gives half-hour
        // bucket numbers for now, now+30 min and now-30 min. At 3,600,900,000 ms since the Unix
        // epoch these are 2000, 2001 and 1999, so the pass is "2000,2001,1999".
        long margin = 30 * 60 * 1000;

        long timeNode = (long)pastMillis.TotalMilliseconds;
        long forwardNode = (long)pastMillis.TotalMilliseconds + margin;
        long behindNode = (long)pastMillis.TotalMilliseconds - margin;

        var digit1 = (timeNode / margin).ToString();
        var digit2 = (forwardNode / margin).ToString();
        var digit3 = (behindNode / margin).ToString();

        var password = digit1 + "," + digit2 + "," + digit3;

        return password;
    }

    /// <summary>
    /// 用來請求Token的WWWForm。
    /// </summary>
    /// <returns>The token.</returns>
    WWWForm getTokenForm() {
        WWWForm postForm = new WWWForm ( ) ;
        // Only called from _requestToken after getKey() was found non-null.
        postForm.AddField( "key" , getKey() );
        postForm.AddField( "clientId" , getClientId() ) ;  
        postForm.AddField( "pass" , getPass() );
        postForm.AddField( "clientVersion" , CLIENT_VERSION );

        return postForm;
    }
}
