/*
 * On enter it switches the dungeon name to its glow sprite, plays a glow burst and calls the
 * castle controller's turnStart. On exit it restores the plain sprite and fades the glow out.
 */
using UnityEngine;
using Nomads;

public class GPTurnDungeon : FSMState<GamePlayManager> {
  private GamePlayManager gm;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    gm  = owner;

    showGlowName();
    gm.bf.castleController.turnStart();
  }

  public void update( GamePlayManager owner ) {

  }

  public void exit( GamePlayManager owner ) {
    hideGlowName();
  }
  #endregion

  #region Private
  /// <summary>
  /// The glow is reset to scale 1 and alpha 1, then scales to 2 and fades to 0 over 0.5 s. It is
  /// deactivated when the tweens finish.
  /// </summary>
  void showGlowName() {
    float delay = 0.5f;
    Vector3 scale     = Vector3.one * 2;
    gm.dungeonName.spriteName   = "dungeon glow";
    NGUITools.SetActiveSelf( gm.dungeonNameGlow.gameObject, true );
    gm.dungeonNameGlow.transform.localScale = Vector3.one;
    gm.dungeonNameGlow.alpha                = 1;

    TweenSet tween  = TweenSet.create();
    tween.addTween( TweenScale.Begin( gm.dungeonNameGlow.gameObject, delay, scale ) );
    tween.addTween( TweenAlpha.Begin( gm.dungeonNameGlow.gameObject, delay, 0 ) );
    tween.onFinished    += () => { NGUITools.SetActiveSelf( gm.dungeonNameGlow.gameObject, false ); };
  }

  /// <summary>
  /// The glow is shown at full alpha and only faded over 0.5 s, with no scaling, while the name
  /// returns to its plain sprite.
  /// </summary>
  void hideGlowName() {
    float delay = 0.5f;
    NGUITools.SetActiveSelf( gm.dungeonNameGlow.gameObject, true );
    gm.dungeonNameGlow.transform.localScale = Vector3.one;
    gm.dungeonNameGlow.alpha                = 1;
    gm.dungeonName.spriteName               = "dungeon";

    TweenSet tween  = TweenSet.create();
    tween.addTween( TweenAlpha.Begin( gm.dungeonNameGlow.gameObject, delay, 0 ) );
    tween.onFinished    += () => { NGUITools.SetActiveSelf( gm.dungeonNameGlow.gameObject, false ); };
  }
  #endregion
}
