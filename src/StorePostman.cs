/*
 * Validates Google Play purchases with the server and reports the outcome through
 * NotificationCenter as "PurchaseValid", "PurchaseInvalid" or "PurchaseNeedValidateAgain". The
 * purchase is kept in lastPurchaseGP from the moment it is sent. It is cleared on success and on
 * any final error, so retryValidateGooglePlay can resend it only after an outcome the server could
 * not settle.
 */
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class StorePostman {
	public enum ErrorCode {
		ValidateReceiptUsed = 120002,
		ValidateIncorrectJSON = 120004,
		ValidateAppleServerDown = 120005,
		ValidateAppleFailed = 120006,

		ValidateGooglePackageName = 120201,
		ValidateGoogleIncorrectPID = 120202,
		ValidateGoogleSignatureFail = 120203,
		ValidateGoogleReceiptUsed = 120204,
	}

	#region singleton
	private static StorePostman mInstance;

	public static StorePostman instance {
		get {
			if (mInstance == null) {
				mInstance = new StorePostman();
			}

			return mInstance;
		}
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region member variables
	private GooglePurchase lastPurchaseGP;	// 驗證失敗，可以re-validate
	//////////////////////////////////////////////////////////////////////////
	#endregion
	
	public void requestValidateReceiptIOS(string productId, string transactionId, string encodedReceipt) {
	}

	public void requestRetryValidateReceiptIOS() {
	}

	/// <summary>
	/// lastPurchaseGP is set before sending, so a failure of any kind still leaves the purchase
	/// available for handleValidateGPError to keep or clear.
	/// </summary>
	public void requestValidateGooglePlay(GooglePurchase purchase) {
		lastPurchaseGP = purchase;

		Hashtable param = new Hashtable();
		param.Add("string packageName", purchase.packageName);
		param.Add("string productId", purchase.productId);
		param.Add("string orderId", purchase.orderId);
		param.Add("string developerPayload", purchase.developerPayload);
		param.Add("string signature", purchase.signature);
		param.Add("string originalJson", purchase.originalJson);

		APIPostman.instance.send<Dictionary<string, int>>("store/googleplay/validate", param, (response) => {
			lastPurchaseGP = null;
			if (PlayerPostman.instance.playerData != null) {
				// The server returns the new gem total, which replaces the cached value directly
				// when player data is loaded.
				PlayerPostman.instance.playerData.gem = response.result["gem"];
			}
			NotificationCenter.DefaultCenter().postNotification("PurchaseValid", null, null);
		}, handleValidateGPError);
	}

	/// <summary>
	/// Logs an error and does nothing when no purchase is pending, for instance after a success or
	/// a final rejection.
	/// </summary>
	public void retryValidateGooglePlay() {
		if (lastPurchaseGP == null) {
			UnityEngine.Debug.LogError("Retry validate google play receipt, but last purchase data is null");
			return;
		}

		requestValidateGooglePlay(lastPurchaseGP);
	}
	
	/// <summary>
	/// Replaces the caller's onFail, so failures reach the UI only as notifications. The failure's
	/// errorCode, code and errorMessage travel in the notification's dictionary.
	/// </summary>
	private void handleValidateGPError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		NotificationCenter notiCenter = NotificationCenter.DefaultCenter();
		
		Dictionary<string, object> param = new Dictionary<string, object>(); 
		param.Add("errorCode", errorCode);
		param.Add("code", code);
		param.Add("errorMessage", errorMessage);
		
		// Each known Google code ends the purchase and clears it. A receipt that has already been
		// used is reported as valid, since the server has already credited it. Any unmatched code,
		// including connection and parsing errors whose code is null or "0000", keeps the purchase
		// for a retry.
		if (ServerConnection.MatchErrorCode((int) ErrorCode.ValidateGooglePackageName, code)) {
			// package name不符，直接結束
			notiCenter.postNotification("PurchaseInvalid", null, param);
			lastPurchaseGP = null;
		} else if (ServerConnection.MatchErrorCode((int) ErrorCode.ValidateGoogleIncorrectPID, code)) {
			// 產品ID不合, hard code錯誤，或者惡意google play認證錯誤的receipt，直接結束
			notiCenter.postNotification("PurchaseInvalid", null, param);
			lastPurchaseGP = null;
		} else if (ServerConnection.MatchErrorCode((int) ErrorCode.ValidateGoogleSignatureFail, code)) {
			// 簽章驗證失敗，直接結束
			notiCenter.postNotification("PurchaseInvalid", null, param);
			lastPurchaseGP = null;
		} else if (ServerConnection.MatchErrorCode((int) ErrorCode.ValidateGoogleReceiptUsed, code)) {
			// server回報已經驗證成功
			notiCenter.postNotification("PurchaseValid", null, param);
			lastPurchaseGP = null;
		} else {
			// 其他，需要紀錄log，或者因為無法與server確認驗證決果
			notiCenter.postNotification("PurchaseNeedValidateAgain", null, param);
		}
	}
}
