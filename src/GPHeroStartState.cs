/*
 * Starts the hero's turn: it saves the battlefield after the chest drop, plays the player-phase
 * animation, fires StageStart for the Hero camp, and draws. When the draw is accepted,
 * didDrawChessman sets isFinished, and update switches to "heroIdle". exit sets shouldExit, which
 * stops the flow before the draw.
 */
using UnityEngine;
using System.Collections;
using Nomads;

public class GPHeroStartState : FSMState<GamePlayManager> {
  private GamePlayManager   gm;
  private bool              isFinished;
  private bool              shouldExit;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    isFinished  = false;
    shouldExit  = false;
    gm          = owner;

    gm.holdUI();
    gm.StartCoroutine( coFlow() );
  }

  public void update( GamePlayManager owner ) {
    if( isFinished ) {
      gm.fsm.changeState( "heroIdle" );
    }
  }

  public void exit( GamePlayManager owner ) {
    shouldExit  = true;

    gm.releaseUI();
  }
  #endregion

  #region Coroutine
  IEnumerator coFlow() {
    // Save current battle, in case user quit the game
    var bfData  = gm.getBattlefieldData();
    // The data is fetched before the chest drop, but dungeonData is attached afterwards; the save
    // runs even when bfData is null.
    yield return gm.StartCoroutine( gm.bf.chestController.dropChest( gm ) );
    if( bfData != null ) {
      bfData.dungeonData  = gm.dungeonData;
    }
    gm.saveBattlefieldData( bfData );

    yield return gm.StartCoroutine( gm.uiController.playerPhaseAnimation() );
    yield return gm.StartCoroutine( coStageStart() );

    if( shouldExit ) {
      yield break;
    }

    gm.hero.drawChessman( gm, validateHandChessman );

    yield return null;
  }

  IEnumerator coStageStart() {
    Hashtable stageStartData = gm.eventCenter.defaultData( ChessmanComponent.Type.StageStart );
    stageStartData[ "camp" ] = DCPlayer.Camp.Hero;
    yield return gm.StartCoroutine( gm.eventCenter.startEvent( ChessmanComponent.Type.StageStart, gm, stageStartData ) );
  }

  // On the first turn the drawn hand is accepted directly
  void validateHandChessman() {
    if( gm.currentTurnNumber <= 1 ) {
      didDrawChessman();
      return;
    }

    // A hand holding two chessmen or fewer is accepted without checks.
    int hasChessmanCount = 0;
    for( int i = 0, imax = gm.hero.hand.Count; i < imax; ++i ) {
      if( gm.hero.hand[i] != null ) {
        ++hasChessmanCount;
      }
    }
    if( hasChessmanCount <= 2 ) {
      didDrawChessman();
      return;
    }

    // Redraw when none of the first 2 chessmen can be played
    int canNotPlayCount = 0;
    hasChessmanCount    = 0;
    // Only slots 0 and 1 are checked. A redraw happens only when every present chessman among them
    // is unplayable: two present and both unplayable gives 2 == 2, so redraw, while one present
    // and playable gives 1 != 0, so accept. Two empty slots give 0 == 0, which also triggers a
    // redraw.
    for( int i = 0; i < 2; ++i ) {
      var c = gm.hero.hand[i];
      if( c != null ) {
        hasChessmanCount++;
        if( !canPlayChessman( c ) ) {
          canNotPlayCount++;
        }
      }
    }

    if( hasChessmanCount != canNotPlayCount) {
      didDrawChessman();
    }
    else {
      // The redrawn hand is not validated again; didDrawChessman runs when the redraw is done.
      gm.hero.redrawFullChessman( gm, didDrawChessman );
    }
  }

  /// <summary>
  /// True if any IChessmanAction component can play; false if there are none.
  /// </summary>
  bool canPlayChessman( Chessman c ) {
    var components  = c.getComponents<IChessmanAction>();
    if( components.Count > 0 ) {
      for( int i = 0; i < components.Count; ++i ) {
        if( components[i].canPlay() ) {
          return true;
        }
      }

      return false;
    }
    else {
      return false;
    }
  }

  void didDrawChessman() {
    // Clears the NGUI selection before the turn moves to idle.
    UICamera.selectedObject = null;
    isFinished              = true;
  }
  #endregion
}
