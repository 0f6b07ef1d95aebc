/*
 * Holds the logo screen until leftover Google Play purchases are dealt with. onLogoEnable
 * subscribes to billing notifications and sets waiting, and waitForStarter yields every frame
 * until a handler clears that flag. The flow runs from a billing check to an inventory query. An
 * unconsumed item found there is checked against the stored payload, sent for server validation
 * and then consumed, and the consume result picks the message shown. isBillingValid and
 * validateInfo carry the validation outcome from the valid or invalid handler to
 * onConsumeSucceeded, and onLogoDisable removes the same handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class ImpAndroidLogoStarter : ILogoStarter {
    /// <summary>
    /// Set by onLogoEnable and used by the handlers for dialogs; onLogoDisable clears it.
    /// </summary>
    private LogoManager _lm;
    
    /// <summary>
    /// Starts true on enable; cleared when billing is unsupported, when the inventory query
    /// succeeds, or after a consume succeeds.
    /// </summary>
    private bool waiting;
    
    private bool isBillingValid;
    /// <summary>
    /// Notification data from the last validation result; read for its "code" entry after consuming
    /// and cleared once the wait ends.
    /// </summary>
    private Dictionary<string, object> validateInfo;
    
    // ------------------------------------------ //
    #region - implements ILogoStarter
    
    public void onLogoEnable(LogoManager lm) {
        _lm = lm;
        waiting = true;
        
        var notiCenter = NotificationCenter.DefaultCenter();
        // Each subscription here is removed with the same name and handler in onLogoDisable.
        notiCenter.onNotification("BillingCheckedFinish", null, onBillingCheckFinished);
        notiCenter.onNotification("PurchaseQuerySucceeded", null, onPurchaseQuerySucceeded);
        notiCenter.onNotification("PurchaseQueryFailed", null, onPurchaseQueryFailed);
        notiCenter.onNotification("PurchaseFindNotConsumeItem", null, onFindNotConsumeItem);
        notiCenter.onNotification("PurchaseValid", null, onValidBilling);
        notiCenter.onNotification("PurchaseInvalid", null, onInvalidBilling);
        notiCenter.onNotification("PurchaseNeedValidateAgain", null, onNeedValidateAgain);
        notiCenter.onNotification("PurchaseConsumeSucceeded", null, onConsumeSucceeded);
        notiCenter.onNotification("PurchaseConsumeFailed", null, onConsumeFailed);
    }
    
    public void onLogoDisable(LogoManager lm) {
        _lm = null;
        
        var notiCenter = NotificationCenter.DefaultCenter();
        notiCenter.offNotification("BillingCheckedFinish", null, onBillingCheckFinished);
        notiCenter.offNotification("PurchaseQuerySucceeded", null, onPurchaseQuerySucceeded);
        notiCenter.offNotification("PurchaseQueryFailed", null, onPurchaseQueryFailed);
        notiCenter.offNotification("PurchaseFindNotConsumeItem", null, onFindNotConsumeItem);
        notiCenter.offNotification("PurchaseValid", null, onValidBilling);
        notiCenter.offNotification("PurchaseInvalid", null, onInvalidBilling);
        notiCenter.offNotification("PurchaseNeedValidateAgain", null, onNeedValidateAgain);
        notiCenter.offNotification("PurchaseConsumeSucceeded", null, onConsumeSucceeded);
        notiCenter.offNotification("PurchaseConsumeFailed", null, onConsumeFailed);
    }
    
    public IEnumerator waitForStarter(LogoManager lm) {
        while (waiting) {
            yield return null;
        }
        
        // Drops the stored validation data once the wait is over.
        validateInfo = null;
        yield return null;
    }
    
    #endregion
    
    // ------------------------------------------ //
    #region - notification handler

    private bool onBillingCheckFinished(string notification, 
                                   object sender, Dictionary<string, object> info) {
        // Without billing support there is nothing to query, so the wait ends at once.
        if (DCIAPAndroid.isBillingSupport()) {
            DCIAPAndroid.queryInventory();
        } else {
            waiting = false;
        }
        
        return false;
    }
    
    private bool onPurchaseQuerySucceeded(string notification, 
                                   object sender, Dictionary<string, object> info) {
        _lm.dialogController.hideConnectionDialog();
        waiting = false;
        return false;
    }
    
    private bool onPurchaseQueryFailed(string notification, 
                                   object sender, Dictionary<string, object> info) {
        var lm = DCLocalization.instance;
        
        // The error dialog's confirm action shows the connecting dialog and repeats the inventory
        // query; waiting stays true meanwhile.
        _lm.dialogController.showErrorMessage(ServerConnection.ErrorCode.ConnectionError,
            "0020", lm.Get("dialog_msg_query_inventory_failed"), delegate {
                _lm.dialogController.showConnecting();
                
                // query again
                DCIAPAndroid.queryInventory();
            }, null);
        
        return false;
    }
    
    private bool onFindNotConsumeItem(string notification, 
                                   object sender, Dictionary<string, object> info) {      
        // Expects a GooglePurchase under "purchase"; the as cast gives null for any other type.
        var purchase = info["purchase"] as GooglePurchase;
        
        // Recorded before the payload check, so it is set in both branches.
        DCIAPAndroid.setLastPurchase(purchase);
        // A payload that differs from the stored one skips server validation and posts
        // PurchaseInvalid with code "0021", which onInvalidBilling in this class is subscribed to.
        if (purchase.developerPayload != DCIAPAndroid.getPayload()) {
            isBillingValid = false;
            var sendInfo = new Dictionary<string, object>();
            sendInfo.Add("errorCode", ServerConnection.ErrorCode.Unknown);
            sendInfo.Add("code", "0021");
            NotificationCenter.DefaultCenter().postNotification(
                "PurchaseInvalid", null, sendInfo);
            return false;
        }
        _lm.dialogController.showConnecting();
        // Reset before the request, so a true left from an earlier purchase cannot carry into this
        // result.
        isBillingValid = false;
        StorePostman.instance.requestValidateGooglePlay(purchase);
        return false;
    }
    
    private bool onValidBilling(string notification, 
                                   object sender, Dictionary<string, object> info) {
        isBillingValid = true;
        // Kept so onConsumeSucceeded can read the result code.
        validateInfo = info;
        
        _lm.dialogController.showConnecting();
        
        DCIAPAndroid.consumeItem();
        return false;
    }
    
    private bool onInvalidBilling(string notification, 
                                   object sender, Dictionary<string, object> info) {
        // An invalid purchase is still consumed; only the message shown afterwards differs.
        isBillingValid = false;
        validateInfo = info;
        
        _lm.dialogController.showConnecting();
        
        DCIAPAndroid.consumeItem();
        return false;
    }
    
    private bool onNeedValidateAgain(string notification, 
                                   object sender, Dictionary<string, object> info) {
        // Expects errorCode, code and errorMessage entries; a missing errorCode entry, or one that
        // is not a boxed ErrorCode, throws here.
        var errorCode = (ServerConnection.ErrorCode)info["errorCode"];
        var code = info["code"] as string;
        var errorMessage = info["errorMessage"] as string;
        
        var lm = LobbyManager.instance;
        
        // Confirming shows the connecting dialog and asks StorePostman to retry validation.
        lm.dialogController.showErrorMessage(errorCode, code, errorMessage, delegate {
            lm.dialogController.showConnecting();
            
            // validate again
            StorePostman.instance.retryValidateGooglePlay();
        }, null);
        
        return false;
    }
    
    private bool onConsumeSucceeded(string notification, 
                                   object sender, Dictionary<string, object> info) {
        var lm = DCLocalization.instance;
        
        var buttons = new List<ButtonInfo>();
        string msg = null;
        
        string code = null;
        // code stays null when no validation data was stored or it has no "code" entry.
        if (validateInfo != null && validateInfo.ContainsKey("code")) {
            code = validateInfo["code"] as string;
        }
        
        if (isBillingValid) {
            msg = lm.Get("dialog_msg_valid_purchase_and_consume_ok");
            
            if (!string.IsNullOrEmpty(code) && 
                ServerConnection.MatchErrorCode(120204, code)) {
                msg = ClientErrorCode.replaceErrorCode(
                    lm.Get("dialog_msg_google_play_receipt_already_used"), code);
            }
            
            buttons.Add(_lm.dialogController.connectionOKThenCloseButton(null));
            _lm.dialogController.showConnectionMessage(msg, buttons);
        } else {
            // Invalid results always show the failure message with the code inserted, and that
            // code may be null here.
            msg = ClientErrorCode.replaceErrorCode(
                lm.Get("dialog_msg_google_play_validate_billing_failed"), code);
            buttons.Add(_lm.dialogController.connectionOKThenCloseButton(null));
            _lm.dialogController.showConnectionMessage(msg, buttons);
        }

        // Consuming ends the logo wait whatever the validation result was.
        waiting = false;
        return false;
    }
    
    private bool onConsumeFailed(string notification, 
                                   object sender, Dictionary<string, object> info) {
        var lm = DCLocalization.instance;
        
        string msg = lm.Get("dialog_msg_google_play_consume_failed");
        // Appends the "error" entry, when present, to the localized message.
        if (info != null && info.ContainsKey("error")) {
            msg += info["error"] as string;
        }
        
        _lm.dialogController.showConnectionMessage(msg, null);
        return false;
    }
    #endregion
}
