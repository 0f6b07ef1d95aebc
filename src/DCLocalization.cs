/*
 * Holds one process-wide string table for the current language and answers key lookups from it, or
 * from a second table supplied from outside. Setting currentLanguage looks first in the
 * inspector-assigned languages array. A match there also points each listed default atlas and font
 * at its per-language copy. Otherwise it loads a TextAsset from Resources by the language name.
 * Load parses the asset into the table, saves the choice under the "Language" player pref and
 * broadcasts OnLocalize so widgets refresh. Awake restores the saved language at startup, and the
 * static instance accessor finds or creates the single component.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System.Text;

[AddComponentMenu("NGUI/Internal/DCLocalization")]
public class DCLocalization : DCBase {
    /// <summary>
    /// The single live component: set by Awake or OnEnable, cleared by OnDestroy, or found or
    /// created lazily by instance.
    /// </summary>
    static DCLocalization mInstance;
    /// <summary>
    /// Resources paths of default fonts (and, below, atlases) whose replacement is redirected per
    /// language; the file name after the last slash is substituted into the resource path
    /// templates.
    /// </summary>
    public string[] l10nFontPath;
    public string[] l10nAtlasPath;
    public TextAsset[] languages;
    private string mLanguage;
    /// <summary>
    /// Used by Awake as the fallback when no language was saved; the currentLanguage setter also
    /// overwrites it.
    /// </summary>
    public string startingLanguage = "EN";
    /// <summary>
    /// For language EN and a font path ending in "Main", this resolves to "L10n/EN/EN Main".
    /// </summary>
    public string fontResourcePath = "L10n/{lang}/{lang} {font}";
    public string atlasResourcePath = "L10n/{lang}/{lang} {atlas}";
    private Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Table supplied through setDownloadDictionary and read only by Get(key, true); the language
    /// setter clears it when no asset is found.
    /// </summary>
    private Dictionary<string, string> downloadDictionary = new Dictionary<string, string>();

    /// <summary>
    /// True once an instance exists, without creating one as the instance accessor would.
    /// </summary>
    public static bool isActive {
        get { return mInstance != null; }
    }

    public static DCLocalization instance {
        get {
            if (mInstance == null) {
                // Reuses a component already in the scene before creating a new persistent object
                // for it.
                mInstance = FindObjectOfType(typeof(DCLocalization)) as DCLocalization;
                if (mInstance == null) {
                    var go = new GameObject("_DCLocalization");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<DCLocalization>();
                }
            }
                
            return mInstance;
        }
    }

    public string currentLanguage {
        get {
            return mLanguage;
        }
        set {
            // Assigning the current language again does nothing, so there is no reload and no
            // broadcast.
            if (mLanguage != value) {
                startingLanguage = value;

                if (!string.IsNullOrEmpty(value)) {
                    if (languages != null) {
                        int i = 0;
                        int imax = languages.Length;

                        while (i < imax) {
                            TextAsset asset = languages[i];

                            // Matches by exact asset name; on the first match atlases and fonts
                            // are redirected before the text loads, so widgets refreshed by the
                            // broadcast in Load already see the new assets.
                            if (asset != null && asset.name == value) {
                                ChangeAtlasReference(asset.name);

                                ChangeFontReference(asset.name);
                                Load(asset);
                                return;
                            }
                            ++i;
                        }
                    }

                    // Fallback for languages not in the array: the value is used directly as a
                    // Resources path, and atlases and fonts are left unchanged on this path.
                    TextAsset txt = Resources.Load(value, typeof(TextAsset)) as TextAsset;

                    if (txt != null) {
                        Load(txt);
                        return;
                    }
                }
                // Reached for a null or empty value or when no asset is found: both tables are
                // emptied and the saved choice removed, so Get then returns keys as they are.
                mDictionary.Clear();
                downloadDictionary.Clear();
                PlayerPrefs.DeleteKey("Language");
            }
        }
    }

    private void Awake() {
        if (mInstance == null || mInstance == this) {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
            // The saved "Language" pref wins over startingLanguage; the setter loads it and sets
            // mLanguage.
            currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);

            // If nothing loaded, for example because the saved code has no asset, the first listed
            // language is tried.
            if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0) {
                currentLanguage = languages[0].name;
            }
        } else {
            // A second copy destroys its own GameObject so the existing instance stays the only
            // one.
            Destroy(gameObject);
        }
    }

    private void OnEnable() {
        if (mInstance == null) {
            mInstance = this;
        }
    }

    private void OnDestroy() {
        if (mInstance == this) {
            mInstance = null;
        }
    }

    private void Load(TextAsset asset) {
        mLanguage = asset.name;
        PlayerPrefs.SetString("Language", mLanguage);
        
        ByteReader reader = new ByteReader(asset);
        // Replaces the whole table, so keys absent from the new language are no longer found.
        mDictionary = reader.ReadDictionary();
        
        // Sent after the table is replaced so receivers such as DCLocalize read the new strings.
        UIRoot.Broadcast("OnLocalize", this);
    }

    public void setDownloadDictionary(Dictionary<string, string> outerDictionary) {
        // Stores the caller's dictionary reference; a null or empty one makes Get(key, true) use
        // the bundled table.
        downloadDictionary = outerDictionary;
    }

    private void ChangeAtlasReference(string lang) {
        for (int i = 0; i < l10nAtlasPath.Length; i++) {
            // Takes the text after the last slash, so "UI/Atlas/Main" gives "Main"; a path with no
            // slash is used whole because LastIndexOf returns -1.
            string bundleName = l10nAtlasPath[i].Substring(l10nAtlasPath[i].LastIndexOf("/") + 1);
            string locaPath = atlasResourcePath.Replace("{lang}", lang).Replace("{atlas}", bundleName);
            
            var atlasDef = (Resources.Load(l10nAtlasPath[i]) as GameObject).GetComponent<UIAtlas>();
            var bundleTarget = (Resources.Load(locaPath) as GameObject).GetComponent<UIAtlas>();
            // Points the default atlas at the language copy, so widgets using the default draw the
            // localized one.
            atlasDef.replacement = bundleTarget;
        }
    }
    
    private void ChangeFontReference(string lang) {
        for (int i = 0; i < l10nFontPath.Length; i++) {
            string bundleName = l10nFontPath[i].Substring(l10nFontPath[i].LastIndexOf("/") + 1);
            string locaPath = fontResourcePath.Replace("{lang}", lang).Replace("{font}", bundleName);
            
            var fontDef = (Resources.Load(l10nFontPath[i]) as GameObject).GetComponent<UIFont>();
            var fontTarget = (Resources.Load(locaPath) as GameObject).GetComponent<UIFont>();
            fontDef.replacement = fontTarget;
        }
    }

    public string Get(string key) {
        string val;
        
        // A key with the " Mobile" suffix wins: Get("title") returns the "title Mobile" entry when
        // both exist.
        if (mDictionary.TryGetValue(key + " Mobile", out val)) {
            return val;
        }
        
        if (mDictionary.TryGetValue(key, out val)) {
            return val;
        }

        // A missing key comes back unchanged, so untranslated text shows the key itself.
        return key;
    }
    
    public string Get(string key, bool fromDownload) {
        // Once a download dictionary is present, a key missing from it returns the key and does
        // not fall back to the bundled table; until then the bundled table answers.
        if (downloadDictionary != null && downloadDictionary.Count > 0 && fromDownload) {
            string val;
            if (downloadDictionary.TryGetValue(key + " Mobile", out val)) {
                return val;
            }
            
            if (downloadDictionary.TryGetValue(key, out val)) {
                return val;
            }
            
            return key;
        }
        
        return Get(key);
    }

    static public string Localize(string key) {
        // The instance accessor creates a component if none exists, so this normally goes through
        // Get.
        return instance != null ? instance.Get(key) : key;
    }
}
