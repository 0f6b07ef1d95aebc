/*
 * Writes the localized string for key into the UILabel or UISprite on the same object. This
 * happens at Start, on each later enable, and whenever DCLocalization broadcasts a new language.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/DCLocalize")]
public class DCLocalize : DCBase {
    // Translation key
    public string key;
    
    private string mLanguage;
    private bool mStarted = false;

    private void OnLocalize(DCLocalization loc) {
        // Skips the refresh when this widget was already localized for the current language.
        if (mLanguage != loc.currentLanguage) {
            Localize();
        }
    }

    private void OnEnable() {
        if (mStarted && DCLocalization.instance != null) {
            Localize();
        }
    }

    private void Start() {
        mStarted = true;

        if (DCLocalization.instance != null) {
            Localize();
        }
    }

    public void Localize() {
        DCLocalization loc = DCLocalization.instance;
        UIWidget wid = GetComponent<UIWidget>();
        UILabel lbl = wid as UILabel;
        UISprite sp = wid as UISprite;

        // On the first run with no key set, the label's design-time text becomes the key.
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) {
            key = lbl.text;
        }

        string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);

        if (lbl != null) {
            UIInput inp = NGUITools.FindInParents<UIInput>(lbl.gameObject);

            // An input's own label gets the value as its placeholder text rather than as its text.
            if (inp != null && inp.label == lbl) {
                inp.defaultText = val;
            } else {
                lbl.text = val;
            }
        } else if (sp != null) {
            // For sprites, the localized value names the sprite to show.
            sp.spriteName = val;
            sp.MakePixelPerfect();
        }

        mLanguage = loc.currentLanguage;
    }
}
