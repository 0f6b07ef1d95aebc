/*
 * Shows the outcome of an iOS purchase on the logo screen and holds the logo flow while a receipt
 * awaits confirmation. Handlers are subscribed in onLogoEnable and removed in onLogoDisable, and
 * waitForStarter yields each frame while waiting is true. waiting starts false, so the logo is
 * held only after PurchaseAwaitingConfirmation, and failure, cancel or success release it.
 * PurchaseCompleteWithError stores its data in purchaseErrorInfo, which makes a later
 * PurchaseSuccessful show an error message instead of the success message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class ImpIOSLogoStarter : ILogoStarter {
    /// <summary>
    /// Non-null after PurchaseCompleteWithError; reset only on enable and disable.
    /// </summary>
    private Dictionary<string, object> purchaseErrorInfo;
    
    private LogoManager _lm;
    private bool waiting;
    
    // ------------------------------------------ //
    #region - implements ILogoStarter
    
    public void onLogoEnable(LogoManager lm) {
        _lm = lm;
        // Unlike the Android starter, the logo is held only once a purchase is awaiting
        // confirmation.
        waiting = false;
        
        purchaseErrorInfo = null;
        
        var notiCenter = NotificationCenter.DefaultCenter();
        notiCenter.onNotification("PurchaseFailed", null, onPurchaseFailed);
        notiCenter.onNotification("PurchaseCancelled", null, onPurchaseCancelled);
        notiCenter.onNotification("PurchaseSuccessful", null, onPurchaseSuccessful);
        notiCenter.onNotification("PurchaseAwaitingConfirmation", null, onPurchaseAwaitingConfirmation);
        notiCenter.onNotification("PurchaseCompleteWithError", null, onPurchaseCompleteWithError);
        notiCenter.onNotification("PurchaseNeedTryAgain", null, onPurchaseNeedTryAgain);
    }
    
    public void onLogoDisable(LogoManager lm) {
        _lm = null;
        purchaseErrorInfo = null;
        
        var notiCenter = NotificationCenter.DefaultCenter();
        notiCenter.offNotification("PurchaseFailed", null, onPurchaseFailed);
        notiCenter.offNotification("PurchaseCancelled", null, onPurchaseCancelled);
        notiCenter.offNotification("PurchaseSuccessful", null, onPurchaseSuccessful);
        notiCenter.offNotification("PurchaseAwaitingConfirmation", null, onPurchaseAwaitingConfirmation);
        notiCenter.offNotification("PurchaseCompleteWithError", null, onPurchaseCompleteWithError);
        notiCenter.offNotification("PurchaseNeedTryAgain", null, onPurchaseNeedTryAgain);
    }
    
    public IEnumerator waitForStarter(LogoManager lm) {
        while (waiting) {
            yield return null;
        }
        
        yield return null;
    }
    
    #endregion
    
    // ------------------------------------------ //
    #region - notification handler

    private bool onPurchaseFailed(string notification, 
                                   object sender, Dictionary<string, object> info) {
        var buttons = new List<ButtonInfo>();
        buttons.Add(_lm.dialogController.connectionOKThenCloseButton(null));
        _lm.dialogController.showConnectionMessage(
            DCLocalization.instance.Get("dialog_msg_purchase_failed"), buttons);
        waiting = false;
        return false;
    }
    
    private bool onPurchaseCancelled(string notification, 
                                   object sender, Dictionary<string, object> info) {
        var buttons = new List<ButtonInfo>();
        buttons.Add(_lm.dialogController.connectionOKThenCloseButton(null));
        _lm.dialogController.showConnectionMessage(
            DCLocalization.instance.Get("dialog_msg_purchase_canceled"), buttons);
        waiting = false;
        return false;
    }
    
    private bool onPurchaseAwaitingConfirmation(string notification, 
                                   object sender, Dictionary<string, object> info) {
        // Holds the logo until a failed, cancelled or successful purchase notification clears the
        // flag.
        waiting = true;
        _lm.dialogController.showConnecting();
        return false;
    }
    
    private bool onPurchaseSuccessful(string notification, 
                                   object sender, Dictionary<string, object> info) {
        
        var lm = DCLocalization.instance;
        var buttons = new List<ButtonInfo>();
        
        // Any stored error turns this success notification into an error report; the code and
        // status are read from this notification's info, not from the stored error data.
        if (purchaseErrorInfo != null) {
            string msg;
            // The format's {code} placeholder receives the code, and the result fills
            // {error_code_format} in the message; for 120006 the code and status are joined as
            // "code:status".
            string codeFormat = lm.Get("error_code_format");
            var code = info["code"] as string;
            // A match with 120006 adds the status; 120002 shows the used-receipt message; any
            // other code gets a message with no code in it.
            if (ServerConnection.MatchErrorCode(120006, code)) {
                var iosResultCode = info["status"] as string;
                codeFormat = codeFormat.Replace("{code}", code + ":" + iosResultCode);
                msg = lm.Get("dialog_msg_ios_validate_receipt_failed").Replace(
                    "{error_code_format}", codeFormat);
            } else if (ServerConnection.MatchErrorCode(120002, code)) {
                codeFormat = codeFormat.Replace("{code}", code);
                msg = lm.Get("dialog_msg_ios_validate_receipt_used").Replace(
                    "{error_code_format}", codeFormat);
            } else {
                msg = lm.Get("dialog_msg_ios_validate_receipt_failed_unknown");
            }
            
            buttons.Add(_lm.dialogController.connectionOKThenCloseButton(null));
            _lm.dialogController.showConnectionMessage(msg, buttons);
        } else {
            buttons.Add(_lm.dialogController.connectionOKThenCloseButton(null));
            _lm.dialogController.showConnectionMessage(
                lm.Get("dialog_msg_ios_validate_receipt_ok"), buttons);
        }
        waiting = false;
        return false;
    }
    
    private bool onPurchaseCompleteWithError(string notification, 
                                   object sender, Dictionary<string, object> info) {
        
        purchaseErrorInfo = info;
        return false;
    }
    
    private bool onPurchaseNeedTryAgain(string notification, 
                                    object sender, Dictionary<string, object> info) {
        // Unboxing throws if the errorCode entry is missing or is not an ErrorCode.
        var errorCode = (ServerConnection.ErrorCode)info["errorCode"];
        var code = info["code"] as string;
        
        // The dialog's confirm action is retryValidateReceipt; waiting is left as it is.
        _lm.dialogController.showErrorMessage(errorCode, code, null, 
                                              retryValidateReceipt, null);
        return false;
    }
    
    /// <summary>
    /// Shows the connecting dialog and asks StorePostman to validate the iOS receipt again.
    /// </summary>
    private void retryValidateReceipt() {
        _lm.dialogController.showConnecting();
        
        StorePostman.instance.requestRetryValidateReceiptIOS();
    }
    #endregion
}
