/*
 * Loads prefabs, fonts, textures, audio clips and atlases by Resources path, and builds chessman
 * data from an id that may carry JSON changes. The instance is a lazily created singleton, and
 * destroying it clears the static reference so the next access creates a new one. One chessman
 * atlas is cached after its first load, while every other load goes to Resources again. Most
 * getters log an error and return null on failure, but the texture and audio getters return null
 * without logging.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using JsonFx.Json;

public class ResourceLoader : DCScriptBase {
    /// <summary>
    /// Created on first access to instance, and OnDestroy clears it only when the destroyed object
    /// is this same instance.
    /// </summary>
    private static ResourceLoader mInstance;
    /// <summary>
    /// Filled on the first getAtlas call for the chessman atlas path and returned as is after that.
    /// </summary>
    private UIAtlas _cachedChessmanAtlas = null;
    private Dictionary<string, ChessmanData> _chessmanDictionary;

    public static ResourceLoader instance {
        get {
            if (mInstance == null) {
                mInstance = ScriptableObject.CreateInstance<ResourceLoader>();
            }
            return mInstance;
        }
    }

    private void OnDestroy() {
        if (mInstance == this) {
            mInstance = null;
        }
    }

    public GameObject getPrefab(string pathName) {
        var prefab = Resources.Load(pathName) as GameObject;
        if (prefab == null) {
            Debug.LogError("[ResourceLoader][getPrefab] Load prefab failed. Path name: " + pathName);
            return null;
        } else {
            return prefab;
        }
    }

    public UIFont getFont(string pathName) {
        var container = Resources.Load(pathName) as GameObject;
        if (container == null) {
            Debug.LogError("[ResourceLader][getFont] Load font failed. " + pathName);
            return null;
        }
        var font = container.GetComponent<UIFont>();
        return font;
    }

    public Texture getAvatarTexture(string name) {
        var pathName = string.Format("Avatar/{0}", name);
        return Resources.Load(pathName) as Texture;
    }

    public Texture getUltimateTexture(string name) {
        var pathName = string.Format("Atlas/Ultimate/skill animation {0}", name);
        return Resources.Load(pathName) as Texture;
    }

    public AudioClip getAudioClip(string clipName) {
        return Resources.Load("Audio/Sound/" + clipName) as AudioClip;
    }

    public UIAtlas getAtlas(string pathName) {

        // Only this exact path is cached, and it bypasses the logging checks used for other paths.
        if (pathName == "Atlas/Chessman/chessman atlas 0") {
            if (_cachedChessmanAtlas == null) {
                var container = Resources.Load(pathName) as GameObject;
                _cachedChessmanAtlas = container.GetComponent<UIAtlas>();
            }
            return _cachedChessmanAtlas;
        }

        var go = Resources.Load(pathName) as GameObject;
        if (go == null) {
            Debug.LogError("[ResourceLoader][getAtlas] Load atlas failed. Path name: " + pathName);
            return null;
        }

        var atlas = go.GetComponent<UIAtlas>();
        if (atlas == null) {
            Debug.LogError("[ResourceLoader][getAtlas] Load atlas failed. Path name: " + pathName);
            return null;
        }
        return atlas;
    }

    /// <summary>
    /// Accepts three id forms. The first is a plain dictionary key. The second is a JSON object
    /// starting with '{', whose id field names the entry to overwrite. The third is "key:json",
    /// where the JSON extends the entry named by key.
    /// </summary>
    public ChessmanData getChessmanData(string id) {

        ChessmanData original;
        string cmId = id;

        // Parse overwrite or extend
        ChessmanData overwrite = null;
        ChessmanData extended = null;

        // Reads the first character before any check, so an empty id throws here.
        switch (id[0]) {
        case '{':
            try {
                overwrite = JsonReader.Deserialize<ChessmanData>(id);
                // The base key comes from the JSON's id field, not from the whole string.
                cmId = overwrite.id;
            } catch (System.Exception e) {
                Debug.LogError("[ResourceLoader][getChessmanData] Parsing overwrite chessman failed. " + e.Message);
                // If parsing failed, cmId still holds the whole input, so the raw text is what
                // gets logged.
                Debug.LogError(cmId);
                return null;
            }
            break;
        default:
            // The key must be word characters and cannot contain a colon, so the split happens at
            // the first colon. For example, "archer:{\"hp\":5}" gives key "archer" and JSON
            // "{\"hp\":5}". Any string that does not match stays a plain key.
            var match = Regex.Match(id, @"^(\w+):(.+)");
            if (match.Success && match.Groups.Count == 3) {
                cmId = match.Groups[1].Value;
                try {
                    extended = JsonReader.Deserialize<ChessmanData>(match.Groups[2].Value);
                } catch (System.Exception e) {
                    Debug.LogError("[ResourceLoader][getChessmanData] Parsing extended chessman failed. " + e.Message);
                    Debug.LogError(cmId);
                    Debug.LogError(match.Groups[2].Value);
                    return null;
                }
            }
            break;
        }

        // Get the chessman data
        _chessmanDictionary = ChessPostman.instance.getDictionary();
        // An unknown base key logs an error and returns null, whichever form the id took.
        if (!_chessmanDictionary.TryGetValue(cmId, out original)) {
            Debug.LogError("[ResourceLoader][getChessmanData] Chessman dictionary doesn't contain key: " + cmId);
            return null;
        }

        // Overwrite or extend
        var result = original;
        // Only one of overwrite and extended can be set, because the switch fills at most one of
        // them.
        if (overwrite != null) {
            result = ChessmanData.overwrite(original, overwrite);
            // The result's id becomes the whole input string, JSON included, rather than the base
            // key.
            result.id = id;
        } else if (extended != null) {
            result = ChessmanData.extend(original, extended);
            result.id = id;
        }

        return result;
    }
}
