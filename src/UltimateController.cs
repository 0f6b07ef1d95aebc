/*
 * Plays a full-screen ultimate-skill cutscene as a coroutine that callers must start with
 * StartCoroutine. It loads one texture into both avatar widgets and lays the panel out mirrored by
 * camp. It then wraps the panel between two white flashes on the shared white mask. The
 * camp-specific coroutine slides the black masks, the background and the avatars with tweens that
 * run on their own after being started. The panel stays active for exactly ultimateDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Nomads;

/// <summary>
/// ultimate controller
/// </summary>
public class UltimateController : DCBase
{
    public UISprite background = null;

    public UISprite topMask = null;

    public UISprite bottomMask = null;

    public UISprite lightSprite = null;

    public UITexture avatar = null;

    public UITexture largeAvatar = null;

    /// <summary>
    /// Sets how long the background pans and how long the panel stays visible: with 1.5, the panel
    /// is shown from 0.25s to 1.75s, and the whole coroutine lasts 2.0s.
    /// </summary>
    private float ultimateDuration = 1.5f;

    public IEnumerator playUltimateAnimation(string ultimateName, DCPlayer.Camp camp)
    {
        GamePlayManager gm = GamePlayManager.instance;

        loadAvatar(ultimateName);

        if (camp == DCPlayer.Camp.Hero)
        {
            initUltimatePositionHero();
        }
        else
        {
            initUltimatePositionDungeon();
        }

        float whiteMaskDuration = 0.5f;
        float halfMaskDuration = whiteMaskDuration * 0.5f;

        // Fades the white mask from 0 to 1 over 0.5s; ignoreTimeScale false keeps it in step with
        // the WaitForSeconds calls, which also follow Time.timeScale.
        var alphaTween = TweenAlpha.Begin(gm.uiController.whiteMask.gameObject, whiteMaskDuration, 1f);
        alphaTween.from = 0;
        alphaTween.animationCurve = buttonScaleCurve;
        alphaTween.ignoreTimeScale = false;

        NGUITools.SetActiveSelf(gm.uiController.whiteMask.gameObject, true);
        yield return new WaitForSeconds(halfMaskDuration);

        // Turning the panel on at the flash's midpoint lets the half-opaque mask cover the moment
        // it appears.
        NGUITools.SetActiveSelf(gameObject, true);

        if (camp == DCPlayer.Camp.Hero)
        {
            StartCoroutine(ultimateAnimationHero());
        }
        else
        {
            StartCoroutine(ultimateAnimationDungeon());
        }

        // Waits 1.25s here plus 0.25s below, so the panel is visible for the full
        // ultimateDuration.
        yield return new WaitForSeconds(ultimateDuration - halfMaskDuration);

        // The second flash starts again from alpha 0, and the panel is hidden at its midpoint to
        // cover the disappearance.
        alphaTween = TweenAlpha.Begin(gm.uiController.whiteMask.gameObject, whiteMaskDuration, 1f);
        alphaTween.from = 0;
        alphaTween.animationCurve = buttonScaleCurve;
        alphaTween.ignoreTimeScale = false;

        yield return new WaitForSeconds(halfMaskDuration);

        NGUITools.SetActiveSelf(gameObject, false);

        yield return new WaitForSeconds(halfMaskDuration);

        // Runs 0.5s after the second flash starts, which is when that tween ends.
        NGUITools.SetActiveSelf(gm.uiController.whiteMask.gameObject, false);
    }

    private void loadAvatar(string ultimateName)
    {
        ResourceLoader rl = ResourceLoader.instance;

        Texture loadedAvatar = rl.getUltimateTexture(ultimateName);

        // Both widgets show the same texture at different sizes.
        avatar.mainTexture = loadedAvatar;
        largeAvatar.mainTexture = loadedAvatar;
    }

    private void initUltimatePositionHero()
    {
        // Puts each avatar off-centre by half its width; with width 200 the small avatar starts at
        // x -420 and later slides to -103.
        avatar.transform.localPosition = new Vector3(-320 - avatar.width * 0.5f, -480);
        largeAvatar.transform.localPosition = new Vector3(320 + largeAvatar.width * 0.5f, -544);

        avatar.transform.localScale = Vector3.one;
        largeAvatar.transform.localScale = Vector3.one;

        background.spriteName = "ultimate skill background";
        background.transform.localPosition = new Vector3(-320, 0);

        // The masks start outside the view and slide in to y 480 and -480 during the animation.
        topMask.transform.localPosition = new Vector3(0, 600);
        bottomMask.transform.localPosition = new Vector3(0, -680);
    }

    private void initUltimatePositionDungeon()
    {
        avatar.transform.localPosition = new Vector3(320 + avatar.width * 0.5f, -480);
        largeAvatar.transform.localPosition = new Vector3(-320 - largeAvatar.width * 0.5f, -544);

        // The negative x scale mirrors both avatars so they face the other way for the dungeon
        // side.
        avatar.transform.localScale = new Vector3(-1, 1, 1);
        largeAvatar.transform.localScale = new Vector3(-1, 1, 1);

        background.spriteName = "ultimate skill background dungeon";
        // The dungeon background starts at -2240 and pans to -320, the reverse of the hero pan.
        background.transform.localPosition = new Vector3(-320 * 7, 0);

        topMask.transform.localPosition = new Vector3(0, 600);
        bottomMask.transform.localPosition = new Vector3(0, -680);
    }

    private IEnumerator ultimateAnimationHero()
    {
        // 4번 블랙 마스크 (0.5f)
        float blackMaskDuration = 0.5f;
        // The masks finish in 0.5s, while the background keeps panning for the whole
        // ultimateDuration.
        TweenSet backgroundSet = TweenSet.create();
        backgroundSet.addTween(TweenPosition.Begin(topMask.gameObject, blackMaskDuration, new Vector3(0, 480)));
        backgroundSet.addTween(TweenPosition.Begin(bottomMask.gameObject, blackMaskDuration, new Vector3(0, -480)));
        backgroundSet.addTween(TweenPosition.Begin(background.gameObject, ultimateDuration, new Vector3(-320 * 7, 0)));

        // The avatars start sliding in 0.1s after the masks.
        yield return new WaitForSeconds(0.1f);

        // 5번 스킬 아바타 등장 (0.4f)
        float avatarDuration = 0.4f;
        float avatarX = -103;
        float largeAvatarX = 125;

        TweenSet avatarSet = TweenSet.create();
        avatarSet.addTween(TweenPosition.Begin(avatar.gameObject, avatarDuration, new Vector3(avatarX, -480)));
        avatarSet.addTween(TweenPosition.Begin(largeAvatar.gameObject, avatarDuration, new Vector3(largeAvatarX, -544)));

        // Returns right after starting the tweens and does not wait for them to finish.
        yield return null;
    }

    private IEnumerator ultimateAnimationDungeon()
    {
        // 4번 블랙 마스크 (0.5f)
        float blackMaskDuration = 0.5f;
        TweenSet backgroundSet = TweenSet.create();
        backgroundSet.addTween(TweenPosition.Begin(topMask.gameObject, blackMaskDuration, new Vector3(0, 480)));
        backgroundSet.addTween(TweenPosition.Begin(bottomMask.gameObject, blackMaskDuration, new Vector3(0, -480)));
        backgroundSet.addTween(TweenPosition.Begin(background.gameObject, ultimateDuration, new Vector3(-320, 0)));

        yield return new WaitForSeconds(0.1f);

        // 5번 스킬 아바타 등장 (0.4f)
        float avatarDuration = 0.4f;
        float avatarX = 103;
        float largeAvatarX = -125;

        TweenSet avatarSet = TweenSet.create();
        avatarSet.addTween(TweenPosition.Begin(avatar.gameObject, avatarDuration, new Vector3(avatarX, -480)));
        avatarSet.addTween(TweenPosition.Begin(largeAvatar.gameObject, avatarDuration, new Vector3(largeAvatarX, -544)));

        yield return null;
    }
}
