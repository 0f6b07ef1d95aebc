/*
 * Controls background music through one recorded AudioSource, gated by a music setting kept in
 * PlayerPrefs and cached in memory. playMusic records the source it is given, and the stop and
 * fade methods act only on that recorded source.
 */
using UnityEngine;

public class DCAudioController {
    public const string ClipConfirm = "confirm";

    public const string ClipAlert = "alert";

    public const string ClipCancel = "cancel";

    public const string ClipReConfirm = "reconfirm";

    /// <summary>
    /// 0 means not yet loaded, 1 on and -1 off; the setter never writes 0, so the getter reads
    /// PlayerPrefs only once.
    /// </summary>
    private static int _enableMusic;

    private static AudioSource _currentBgm;

    private static float bgmVolume = 1;

    public static void playMusic(AudioSource audio, float fadeIn = 0) {
        if (enableMusic) {
            audio.mute = false;
            audio.Play();
            // The fade starts from 0.3 rather than silence, then tweens up to bgmVolume over
            // fadeIn.
            if (fadeIn > 0) {
                audio.volume = 0.3f;
                TweenVolume.Begin(audio.gameObject, fadeIn, bgmVolume);
            } else {
                audio.volume = bgmVolume;
            }
        } else { 
            audio.mute = true;
        }
        // Recorded even when music is off, so turning enableMusic on later unmutes and starts this
        // source.
        _currentBgm = audio;
    }

    public static void stopMusic(float fadeOut = 0) {
        if (enableMusic && _currentBgm != null && _currentBgm.isPlaying) {
            // A fade-out only tweens volume to 0; the source keeps playing silently instead of
            // stopping.
            if (fadeOut > 0) {
                TweenVolume.Begin(_currentBgm.gameObject, fadeOut, 0f);
            } else {
                _currentBgm.Stop();
            }
        }
    }

    public static void fadeOutMusic(float fadeOut) {
        if (enableMusic && _currentBgm != null) {
            TweenVolume.Begin(_currentBgm.gameObject, fadeOut, 0.1f);
        }
    }

    public static void fadeInMusic(float fadeIn) {
        if (enableMusic && _currentBgm != null) {
            TweenVolume.Begin(_currentBgm.gameObject, fadeIn, bgmVolume);
        }
    }

    public static bool enableMusic {
        get {
            if (_enableMusic == 0) _enableMusic = PlayerPrefs.GetInt(Constants.prefEnableMusic, 1);
            return _enableMusic == 1;
        }
        set {
            int s = value == true ? 1 : -1;
            _enableMusic = s;
            PlayerPrefs.SetInt(Constants.prefEnableMusic, s);
            if (_currentBgm != null) {
                _currentBgm.mute = !enableMusic;
                if (enableMusic && !_currentBgm.isPlaying) {
                    _currentBgm.volume = bgmVolume;
                    _currentBgm.Play();
                }
            }
        }
    }
}
