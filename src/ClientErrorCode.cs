/*
 * Names client-side error codes and replaces the {error_code_format} token in a message with a
 * localized line carrying the code, or removes the token when there is no code.
 */
using UnityEngine;

public class ClientErrorCode {
    public const string ParsingFail = "0000";
    public const string ConnectFail = null;
    public const string NoTutorialData = "0011";
    public const string GooglePlayQueryInventoryFail = "0020";
    public const string GooglePlayDeveloperError = "0021";
    public const string GooglePlayPurchaseError = "0022";
    public const string GooglePlayItemAlreadyOwned = "0023";
    public const string GooglePlayDevelopPayloadError = "0024";

    public static string replaceErrorCode(string originalMessage, string code) {
        DCLocalization l = DCLocalization.instance;
        // A null or empty code, which ConnectFail gives, deletes the token. Code 0020 fetches the
        // localized format, sets its {code} to 0020 and puts the result where the token was.
        if (string.IsNullOrEmpty(code)) {
            return originalMessage.Replace("{error_code_format}", string.Empty);
        } else {
            string format = l.Get("error_code_format").Replace("{code}", code);
            return originalMessage.Replace("{error_code_format}", format);
        }
    }
}
