/*
 * Runs the dungeon side's turn start: the enemy-phase animation, a StageStart event tagged with
 * the Dungeon camp, a draw, and then the dungeon's play, chosen by its hero behavior and its
 * strategies. enter holds the UI and starts coFlow. update ends the turn once isFinished is set,
 * clearing the flag so endTurn runs only once. exit sets shouldExit and releases the UI.
 */
using UnityEngine;
using System.Collections;
using Nomads;

public class GPDungeonStartState : FSMState<GamePlayManager> {
  private GamePlayManager   gm;
  private bool              isFinished;
  private bool              shouldExit;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    isFinished  = false;
    shouldExit  = false;
    gm          = owner;

    NotificationCenter.DefaultCenter().postNotification( "dungeonStart", gm, null );
    gm.holdUI();

    gm.StartCoroutine( coFlow() );
  }

  public void update( GamePlayManager owner ) {
    if( isFinished ) {
      isFinished  = false;
      gm.endTurn();
    }
  }

  public void exit( GamePlayManager owner ) {
    shouldExit = true;

    gm.releaseUI();
  }
  #endregion

  #region Coroutine
  /// <summary>
  /// isFinished is set only when no exit happened. shouldExit is checked here only at the end and
  /// inside coPlayChessman.
  /// </summary>
  IEnumerator coFlow() {
    yield return gm.StartCoroutine( gm.uiController.enemyPhaseAnimation() );
    yield return gm.StartCoroutine( coStageStart() );
    // The draw is given no callback, so nothing waits for it.
    gm.dungeon.drawChessman( gm, null );
    yield return gm.StartCoroutine( coPlayChessman() );

    yield return new WaitForSeconds( 0.7f );

    if( !shouldExit ) {
      isFinished = true;
    }
  }

  IEnumerator coStageStart() {
    Hashtable stageStartData = gm.eventCenter.defaultData( ChessmanComponent.Type.StageStart );
    stageStartData[ "camp" ] = DCPlayer.Camp.Dungeon;
    yield return gm.StartCoroutine( gm.eventCenter.startEvent( ChessmanComponent.Type.StageStart, gm, stageStartData ) );
  }

  /// <summary>
  /// The hero decision is taken once, before any chessman is played. Its skillOrder decides whether
  /// the skill runs before or after the play. An after-play decision must pass validateDecision
  /// again, because the board may have changed in between.
  /// </summary>
  IEnumerator coPlayChessman() {
    var behaviorController  = gm.dungeon.heroBehaviorController;
    DungeonHeroBehaviorController.Decision decision = null;
    if( behaviorController != null ) {
      decision  = behaviorController.getDecision( gm );
    }

    if( decision != null && decision.skillOrder == DungeonHeroBehaviorController.SkillOrder.BeforeChessman ) {
      yield return behaviorController.performDecision( decision );
      if( shouldExit ) {
        yield break;
      }
    }

    // Only the first hand slot is ever played.
    if( gm.dungeon.hand[0] != null ) {
      // Play chessman by DungeonStrategy
      var strategy = getStrategyThisTurn();
      if( strategy != null ) {
        yield return gm.StartCoroutine( strategy.playChessman( gm, gm.dungeon, gm.dungeon.hand[0] ) );
        if( shouldExit ) {
          yield break;
        }
      }
    }

    if( decision != null && decision.skillOrder == DungeonHeroBehaviorController.SkillOrder.AfterChessman
        && behaviorController.validateDecision( decision ) ) {
      yield return behaviorController.performDecision( decision );
      if( shouldExit ) {
        yield break;
      }
    }
  }

  /// <summary>
  /// Returns the first strategy, in array order, that is not skipped and accepts hand[0]. It
  /// returns null when none fits, and then nothing is played.
  /// </summary>
  IDungeonStrategy getStrategyThisTurn() {
    for( int i = 0; i < gm.dungeon.dungeonStrategy.Length; ++i ) {
      var strategy = gm.dungeon.dungeonStrategy[i];
      if( !strategy.skipStrategy() && strategy.checkCurrentChessman( gm, gm.dungeon, gm.dungeon.hand[0] ) ) {
        return strategy;
      }
    }

    return null;
  }
  #endregion
}
