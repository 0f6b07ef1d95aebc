/*
 * Plays the victory sequence. enter holds the UI, marks the battlefield Win and starts
 * winAnimationFlow. That coroutine fades the music, waits one second, plays the victory sound and
 * the win animation, and then shows a tip dialog whose OK button unloads unused assets and loads
 * the lobby scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class GPHeroWinState : FSMState<GamePlayManager> {
  private GamePlayManager gm;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    gm  = owner;

    gm.holdUI();
    gm.updateBattlefieldStatus( BattlefieldData.BattleStatus.Win );
    gm.StartCoroutine( winAnimationFlow() );
  }

  public void update( GamePlayManager owner ) {

  }

  public void exit( GamePlayManager owner ) {

  }
  #endregion

  #region Dialog
  void didClickOK() {
    gm.StartCoroutine( gotoLobby() );
  }

  // Go to Lobby Scene
  IEnumerator gotoLobby() {
    yield return Resources.UnloadUnusedAssets();
    Application.LoadLevel( "lobby" );
  }

  void toShowDialog() {
    var loc     = DCLocalization.instance;
    var title   = loc.Get( "tips_title" );
    // Random.Range with ints excludes 20, so tips_0 to tips_19 can appear.
    var desc    = loc.Get( string.Format( "tips_{0}", Random.Range( 0, 20 ) ) );
    var okBtn   = new ButtonInfo();
    okBtn.buttonText    = loc.Get( "dialog_btn_ok" );
    okBtn.callback      = this.didClickOK;

    var btnInfos  = new List<ButtonInfo>();
    btnInfos.Add( okBtn );

    gm.uiController.dialogController.showMediumDialog( title, desc, btnInfos, true );
    // The mask flag is changed after the dialog has been shown.
    gm.uiController.dialogController.hasMask  = false;
  }
  #endregion

  #region Corourine
  IEnumerator winAnimationFlow() {
    DCAudioController.stopMusic( 1f );
    yield return new WaitForSeconds( 1f );

    NGUITools.PlaySound( gm.audioVictory );
    NGUITools.SetActiveSelf( gm.uiController.winAnimation.gameObject, true );
    // toShowDialog runs when the win animation completes.
    yield return gm.uiController.winAnimation.startAnimation( toShowDialog );
  }
  #endregion
}
