/*
 * Shows a total quality as a slider split into six bands, each band with its own sprites, and
 * animates toward a new total in Update. setQuality sets the target in _bar and _quality. The _ui
 * fields hold what is drawn and move toward the target each frame, switching sprites whenever the
 * drawn value crosses into another band.
 */
using UnityEngine;

public class SmeltQualityBar : DCBase {
    public UISlider qualityBar;

    int _bar;
    float _quality;
    int _uiBar;
    float _uiQuality;

    /// <summary>
    /// Each row holds a band's lower and upper bound; the slider shows the position inside the
    /// current band.
    /// </summary>
    float[,] _barStyleValue = {
        {      0, 145 },
        {    146, 1040 },
        {   1041, 4375 },
        {   4376, 20420 },
        {  20421, 37500 },
        {  37501, 375000 },
    };

    public void setQuality(int sumQuality, bool tween) {
        float quality = sumQuality;
        int bar = findBarIndexByQuality(quality);
        if (!tween) {
            _bar = _uiBar = bar;
            _quality = _uiQuality = quality;
            qualityBar.value = getBarValueByQuality(_quality, _bar);
            setBarStyle(_bar);
        } else {
            _bar = bar;
            _quality = quality;
        }
    }

    /// <summary>
    /// For 1500 in band 2: (1500 − 1041) / (4375 − 1041) ≈ 0.138.
    /// </summary>
    float getBarValueByQuality(float sumQuality, int targetBar) {
        return (sumQuality - _barStyleValue[targetBar, 0]) / (_barStyleValue[targetBar, 1] - _barStyleValue[targetBar, 0]);
    }

    /// <summary>
    /// Scans from the top band down and returns the highest band whose lower bound is reached, so
    /// 1500 gives band 2 and values below zero give band 0.
    /// </summary>
    int findBarIndexByQuality(float sumQuality) {
        for (int i = _barStyleValue.GetLength(0) - 1; i >= 0; i--) {
            if (sumQuality >= _barStyleValue[i, 0]) {
                return i;
            }
        }
        return 0;
    }

    void setBarStyle(int targetBar) {
        (qualityBar.foregroundWidget as UISprite).spriteName = string.Format("q bar {0}", targetBar);
        (qualityBar.backgroundWidget as UISprite).spriteName = string.Format("q bar bg {0}", targetBar);
    }

    void Update() {
        if (_quality != _uiQuality) {
            float barMinValue = _barStyleValue[_uiBar, 0];
            float barMaxValue = _barStyleValue[_uiBar, 1];

            if (_bar != _uiBar) {
                // Across bands, the value moves linearly by twice the current band's width per
                // second. Within the target band it eases in and snaps once it is within 1 of the
                // target.
                float delta = (barMaxValue - barMinValue) * Time.deltaTime * 2;
                if (_quality > _uiQuality) {
                    _uiQuality += delta;
                } else {
                    _uiQuality -= delta;
                }
            } else {
                _uiQuality = Mathf.Lerp(_uiQuality, _quality, Time.deltaTime * 3);
                if (Mathf.Abs(_quality - _uiQuality) < 1) {
                    _uiQuality = _quality;
                }
            }

            int bar = findBarIndexByQuality(_uiQuality);
            if (bar != _uiBar) {
                _uiBar = bar;
                setBarStyle(_uiBar);
            }

            qualityBar.value = getBarValueByQuality(_uiQuality, _uiBar);
        }
    }
}
