/*
 * Runs the battle phase of a turn as one coroutine chain: the combat-phase animation, the
 * BattleStart event, one combat pass per unit, the BattleEnd event, then the keep-morale animation
 * that lowers camp HP. enter holds the UI and starts the chain. update polls isFinished every
 * frame and calls gm.endTurn once it is set. exit sets shouldExit, which makes the chain skip its
 * remaining stages, and then releases the UI. After each event the dead flow runs, so units killed
 * by that event are handled before the next step starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class GPBattleStartState : FSMState<GamePlayManager> {
  /// <summary>
  /// Set only at the very end of coBattleFlow; update reads it every frame and calls endTurn while
  /// it is true.
  /// </summary>
  private bool            isFinished;
  /// <summary>
  /// Set by exit; the coroutines check it between stages and stop starting new ones.
  /// </summary>
  private bool            shouldExit;
  private GamePlayManager gm;

  public GPBattleStartState() {
  }

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    isFinished = false;
    shouldExit = false;
    gm = owner;

    NotificationCenter.DefaultCenter().postNotification( "battleStart", gm, null );
    gm.holdUI();

    gm.StartCoroutine( coBattleFlow() );
  }

  public void update( GamePlayManager owner ) {
    if( isFinished ) {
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
  /// Each stage waits for the previous one. Even after an exit, removeNullReference still runs and
  /// isFinished still becomes true.
  /// </summary>
  IEnumerator coBattleFlow() {
    yield return gm.StartCoroutine( gm.uiController.combatPhaseAnimation() );

    if( !shouldExit ) {
      yield return gm.StartCoroutine( coBattleStart() );
      // Battle-start events are done and no unit has acted yet.
      NotificationCenter.DefaultCenter().postNotification( "endOfBattleStart", gm, null );
    }
    if( !shouldExit ) {
      yield return gm.StartCoroutine( coRunEachUnit() );
    }
    if( !shouldExit ) {
      yield return gm.StartCoroutine( coBattleEnd() );
    }
    gm.eventCenter.removeNullReference();
    if( !shouldExit ) {
      yield return new WaitForSeconds( 0.3f );
      yield return gm.StartCoroutine( keepMoraleAnimation( gm, gm.bf.castleController ) );
    }

    isFinished = true;
  }

  IEnumerator coBattleStart() {
    Hashtable startData = gm.eventCenter.defaultData( ChessmanComponent.Type.BattleStart );
    yield return gm.StartCoroutine( gm.eventCenter.startEvent( ChessmanComponent.Type.BattleStart, gm, startData ) );
    yield return gm.StartCoroutine( gm.deadFlow.runDeadFlow() );
  }

  IEnumerator coBattleEnd() {
    Hashtable endData = gm.eventCenter.defaultData( ChessmanComponent.Type.BattleEnd );
    yield return gm.StartCoroutine( gm.eventCenter.startEvent( ChessmanComponent.Type.BattleEnd, gm, endData ) );
    yield return gm.StartCoroutine( gm.deadFlow.runDeadFlow() );
  }

  /// <summary>
  /// Each pass re-sorts the units, since combat can kill units or change the order, and takes the
  /// first unit that has not acted yet. hasCombat marks a unit so it is picked at most once in this
  /// phase, and the outer loop ends when every unit is marked.
  /// </summary>
  IEnumerator coRunEachUnit() {
    var          units    = gm.bf.unitController.sortByOrder();
    Chessman     chessman = null;
    IUnitCombat  combat   = null;
    Hashtable    combatData;
    bool         canCombatAgain = false;

    // Clear the flag on every unit first, so units that acted in an earlier battle phase can act
    // again.
    for( int i = 0, count = units.Count; i <  count; ++i ) {
      chessman            = units[i];
      chessman.hasCombat  = false;
    }

    int index = 0;
    while( true ) {
      units = gm.bf.unitController.sortByOrder();
      for( index = 0; index < units.Count; ++index ) {
        chessman = units[ index ];

        if( chessman && !chessman.hasCombat ) {
          chessman.hasCombat = true;
          break;
        }
      }

      // index reaches Count only when the scan found no unmarked unit.
      if( index >= units.Count ) {
        break;
      }

      // A unit keeps acting while it survives, stays in battle and its cm allows another combat.
      // Dead or out-of-battle units are marked but never act.
      do {
        if( chessman && chessman.inBattle && chessman.hp > 0f ) {
          // Find combat component
          combatData  = gm.eventCenter.defaultData( ChessmanComponent.Type.UnitCombat );
          // The same combatData table is passed to getCombatComponent and then to the UnitCombat
          // event. A null component ends this unit's turn.
          combat      = chessman.getCombatComponent( combatData );

          // perform combat flow
          if( combat != null ) {
            yield return gm.StartCoroutine( gm.eventCenter.startEvent( ChessmanComponent.Type.UnitCombat, combat, combatData ) );
            yield return gm.StartCoroutine( gm.deadFlow.runDeadFlow() );

            // check if can combat again
            if( chessman && chessman.inBattle && chessman.hp > 0f && chessman.cm.canCombatAgain() ) {
              canCombatAgain = true;
            }
            else {
              canCombatAgain = false;
            }

            // The exit check is reached only after a combat has actually run.
            if( shouldExit ) {
              yield break;
            }
          }
          else {
            canCombatAgain  = false;
          }
        }
        else {
          canCombatAgain  = false;
        }
      } while( canCombatAgain );
    }

    yield return null;
  }

  /// <summary>
  /// Sorts the keep scores, starts one morale animation per entry with a staggered delay, and then
  /// waits frame by frame until every completion callback has fired. Each callback applies its own
  /// entry's damage.
  /// </summary>
  IEnumerator keepMoraleAnimation( GamePlayManager gm, CastleController castleController ) {
    var moraleList = castleController.getKeepScore();
    if( moraleList.Count > 0 ) {
      // Sort by target camp, descending
      moraleList.Sort( ( MoraleData x, MoraleData y ) => { return -1 * x.targetCamp.CompareTo( y.targetCamp ); } );

      // Incremented by each animation callback; the wait loop below ends when it equals the list's
      // Count.
      int doneNum     = 0;
      var delayList   = getDelayList( moraleList );
      for( int i = 0, imax = moraleList.Count; i < imax; ++i ) {
        GameObject effect = gm.prefabCenter.getMoraleEffect( moraleList[i] );
        // The callback receives the index passed in as i and uses it to find the entry whose
        // morale it applies.
        gm.uiController.animateMoraleEffect( gm, moraleList[i], effect, i, delayList[i], ( int index ) => {

          // update Morale
          ++doneNum;
          updateMorale( moraleList[index] );
        } );
      }

      do {
        yield return null;
      } while( doneNum != moraleList.Count );
    }

    yield return null;
  }
  #endregion

  #region Private
  /// <summary>
  /// Subtracts the entry's hitHp from the campHp of its target camp's player. It reads
  /// GamePlayManager.instance instead of the gm field.
  /// </summary>
  void updateMorale( MoraleData data ) {
    var gm            = GamePlayManager.instance;
    var player        = gm.getPlayer( data.targetCamp );
    player.campHp     -= data.hitHp;
  }

  /// <summary>
  /// Each entry is delayed one step after the previous one, with one extra step inserted wherever
  /// the camp changes. For camps A, A, B: i=0 gives 0, i=1 gives 0.3, and i=2 (camp change) gives
  /// 0.9. It reads element 0, so the list must not be empty; the caller checks this.
  /// </summary>
  float[] getDelayList( List<MoraleData> moraleList ) {
    int                 count       = moraleList.Count;
    float[]             delayList   = new float[count];
    float               delay       = 0;
    float               step        = 0.3f;
    DCPlayer.Camp    lastCamp    = moraleList[0].targetCamp;

    for( int i = 0; i < count; ++i ) {
      if( moraleList[i].targetCamp != lastCamp ) {
        delay      += step;
        lastCamp    = moraleList[i].targetCamp;
      }
      delayList[i] = delay;
      delay       += step;
    }

    return delayList;
  }
  #endregion
}
