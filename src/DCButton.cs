/*
 * Extends the UI button so that setting its enabled state also recolours an optional label, swaps
 * the sound clip between two clips loaded through ResourceLoader, and turns the scale effect on or
 * off. The sound and scale components are looked up once in Start, and the isEnabled setter calls
 * Start itself if it runs first.
 */
using UnityEngine;

public class DCButton : UIButton {
    [SerializeField]
    public UILabel buttonLabel;
    public Color labelNormalColor = Color.white;
    public Color labelDisabledColor = Color.gray;

    private bool _isEnabled = true;
    private bool mStarted = false;
    private UIPlaySound mPlaySound;
    private UIButtonScale mButtonScale;

    void Start() {
        if (!mStarted) {
            mStarted = true;
            mPlaySound = GetComponent<UIPlaySound>();
            mButtonScale = GetComponent<UIButtonScale>();
        }
    }

    // It's for disabling and clearing mouseover/pressed states.
    public override bool isEnabled {
        get { return _isEnabled; }
        set {
            if (!mStarted) Start();

            // The base setter runs first, then the local flag that the getter reports is updated.
            base.isEnabled = value;
            _isEnabled = value;
            var collider = GetComponent<Collider>();
            // The collider is switched on for both true and false.
            collider.enabled = true;

            if (buttonLabel != null) {
                buttonLabel.color = isEnabled ? labelNormalColor : labelDisabledColor;
            }
            if (mPlaySound != null) {
                var clipName = isEnabled ? "confirm" : "alert";
                mPlaySound.audioClip = ResourceLoader.instance.getAudioClip(clipName);
            }
            if (mButtonScale != null) {
                mButtonScale.enabled = isEnabled;
            }
        }
    }
}
