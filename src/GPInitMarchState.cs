/*
 * Sets up the board when a battle begins: it shows the frames and starts the music, places the
 * castles, drops the dungeon's starting chessmen, and draws the hero's full hand. When a redraw is
 * allowed, a dialog then offers one redraw approved by the server. Puzzle missions show a start
 * dialog instead, and otherwise isFinished is set right away. Dialog buttons, server replies and
 * draw callbacks all drive the same drawDone and isFinished flags. update calls endTurn once
 * isFinished is set and clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class GPInitMarchState : FSMState<GamePlayManager> {
  private GamePlayManager gm;
  private bool            isFinished;
  /// <summary>
  /// Set by didDrawChessman; coHeroDrawChessman and startRedrawFlow poll it every frame.
  /// </summary>
  private bool            drawDone;
  /// <summary>
  /// Cleared after a redraw, so the second dialog offers only the start button.
  /// </summary>
  private bool            canRedraw;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    isFinished = false;
    gm         = owner;

    // clickStart turns a negative count into 0 and saves it, so a redraw is offered only while the
    // saved count is still negative.
    if( gm.dungeonData.redrawCount < 0 ) {
      canRedraw = true;
    }
    else {
      canRedraw = false;
    }

    gm.StartCoroutine( coFlow() );
  }

  public void update( GamePlayManager owner ) {
    if( isFinished ) {
      isFinished = false;
      gm.endTurn();
    }
  }

  public void exit( GamePlayManager owner ) {
    // enter does not hold the UI itself.
    gm.releaseUI();
  }
  #endregion

  #region Coroutine
  IEnumerator coFlow() {
    yield return gm.StartCoroutine( coShowFrames() );
    gm.playMusic();
    yield return gm.StartCoroutine( coPlaceCastle() );
    yield return gm.StartCoroutine( coPlaceDungeonInitChessman() );
    yield return gm.StartCoroutine( coHeroDrawChessman() );
  }

  IEnumerator coShowFrames() {
    yield return new WaitForSeconds( 0.3f );
    yield return gm.StartCoroutine( gm.uiController.showFrames() );

    gm.hero.campHp      = gm.hero.campHp;
    gm.dungeon.campHp   = gm.dungeon.campHp;
  }

  /// <summary>
  /// For each start point, the chessman's data is loaded and optionally overwritten from a
  /// customize JSON. The chessman is then created and added at its point. A failed add is logged
  /// and skipped with no delay; each success drops in with a 0.6 s gap.
  /// </summary>
  IEnumerator coPlaceDungeonInitChessman() {
    var startPoints = gm.dungeonData.startPoints;
    if( startPoints == null || startPoints.Length == 0 ) {
      yield break;
    }
    
    var loader    = ResourceLoader.instance;
    var factory   = ChessmanFactory.instance;

    for( int i = 0, count = startPoints.Length; i < count; ++i ) {
      var point       = startPoints[i].point;
      var chessmanData= loader.getChessmanData( startPoints[i].id );
      if( !string.IsNullOrEmpty( startPoints[i].customize ) ) {
        chessmanData  = ChessmanData.overwrite( chessmanData, JsonData<ChessmanData>.convertFromJson( startPoints[i].customize ) );
      }

      Chessman c      = factory.createChessman( chessmanData, gm.bf.unitFolder, startPoints[i].camp );
      bool     result = gm.bf.unitController.tryAddUnit( c, point );
      if( !result ) {
        Debug.LogError( "[GPInitMarchState][coPlaceDungeonInitChessman] Cannot add unit to " + point );
        continue;
      }

      NGUITools.SetActiveSelf( c.gameObject, true );
      gm.uiController.fallingChessman( c, point );
      yield return new WaitForSeconds( 0.6f );
    }

    yield return new WaitForSeconds( 0.3f );
    yield return null;
  }

  /// <summary>
  /// Listed castles are placed first, 0.3 s apart; a castle whose add fails is not summoned. If a
  /// defaultCastle exists, every grid cell still without a castle then gets one, and all of those
  /// are summoned together.
  /// </summary>
  IEnumerator coPlaceCastle() {
    CastleData[] castles        = gm.dungeonData.castles;
    CastleData   defaultCastle  = gm.dungeonData.defaultCastle;
    Vector3      point;
    GamePlayCastle        castle;

    if( castles != null && castles.Length > 0 ) {
      for( int i = 0, count = castles.Length; i < count; ++i ) {
        var cd    = castles[i];
        point     = cd.point;

        castle    = gm.prefabCenter.createCastle();
        castle.init( cd );
        if( gm.bf.castleController.tryAddCastle( castle, point ) ) {
          gm.StartCoroutine( gm.uiController.summonCastle( castle, point ) );
          yield return new WaitForSeconds( 0.3f );
        }
      }

      yield return new WaitForSeconds( 0.3f );
    }

    if( defaultCastle != null ) {
      // Create default castles to the last with no castle
      for( int r = 0; r < gm.bf.rowNum; ++r ) {
        for( int c = 0; c < gm.bf.columnNum; ++c ) {
          // Points are built as (column, row, 0).
          point   = new Vector3( c, r, 0 );

          if( !gm.bf.castleController.tryGetCastle( point, out castle ) ) {
            // The single defaultCastle object is reused, and its point is rewritten before each
            // init.
            defaultCastle.point = point;
            castle              = gm.prefabCenter.createCastle();
            castle.init( defaultCastle );
            gm.bf.castleController.tryAddCastle( castle, point );
            gm.StartCoroutine( gm.uiController.summonCastle( castle, point ) );
          }
        }
      }
      yield return new WaitForSeconds( 0.1f );
    }

    yield return null;
  }

  /// <summary>
  /// validateHeroHand ends in didDrawChessman, either directly or after a redraw, and that sets
  /// drawDone.
  /// </summary>
  IEnumerator coHeroDrawChessman() {
    drawDone  = false;

    gm.hero.drawFullChessman( gm, validateHeroHand );

    // Waiting for didDRawChessman
    do {
      yield return null;
    } while( !drawDone );

    if( canRedraw ) {
      // From now on the start button reopens the redraw dialog instead of its earlier action.
      EventDelegate.Set( gm.uiController.startButton.onClick, () => {
        showRedrawDialog( "bf_redraw_desc" );
      } );

      showRedrawDialog( "bf_redraw_desc" );
    }
    else if( gm.getBattlefieldData() != null && gm.getBattlefieldData().missionType == MissionPostman.MissionType.puzzle ) {
      showRedrawDialog( "bf_puzzle_start_desc" );
    }
    else {
      isFinished  = true;
    }
  }

  /// <summary>
  /// Uses the same rule as at hero turn start, without the first-turn shortcut. A hand with more
  /// than two chessmen whose first two present ones are all unplayable is redrawn once.
  /// </summary>
  void validateHeroHand() {
    int hasChessmanCount  = 0;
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
    for( int i = 0; i < 2; ++i ) {
      var c = gm.hero.hand[i];
      if( c != null ) {
        hasChessmanCount++;
        if( !canPlayChessman( c ) ) {
          canNotPlayCount++;
        }
      }
    }

    if( hasChessmanCount != canNotPlayCount ) {
      didDrawChessman();
    }
    else {
      gm.hero.redrawFullChessman( gm, didDrawChessman );
    }
  }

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

  /// <summary>
  /// Saves the battlefield each time a draw is accepted, including after a redraw.
  /// </summary>
  void didDrawChessman() {
    drawDone = true;
    gm.saveBattlefieldData();
  }

  #endregion

  #region Redraw
  /// <summary>
  /// Builds the hand's data list with null for empty slots, so the dialog's slots match the hand.
  /// It hides the start button and the pass tip and blocks the battlefield. With canRedraw the
  /// dialog has Don't redraw and Redraw buttons plus a view button; otherwise it has only the start
  /// button.
  /// </summary>
  void showRedrawDialog( string descTextKey ) {
    var cmDataList  = new List<ChessmanData>();
    var btnInfos    = new List<ButtonInfo>();
    for( int i = 0; i < gm.hero.hand.Count; ++i ) {
      var c = gm.hero.hand[i];
      if( c == null ) {
        cmDataList.Add( null );
      }
      else {
        cmDataList.Add( c.getChessmanData() );
      }
    }
    var loc           = DCLocalization.instance;
    var title         = loc.Get( "bf_redraw_title" );
    string desc       = null;

    var startBtn      = new ButtonInfo();
    startBtn.buttonText    = loc.Get( "bf_btn_dont_redraw" );
    startBtn.buttonColor   = Dialog.ButtonColor.Red;
    startBtn.callback      = clickStart;

    NGUITools.SetActiveSelf( gm.uiController.startButton.gameObject, false );
    gm.uiController.hidePassTip();
    disableClickBattlefield();

    if( canRedraw ) {
      desc  = loc.Get( descTextKey );
      var redrawBtn     = new ButtonInfo();
      redrawBtn.buttonText    = loc.Get( "bf_btn_redraw" );
      redrawBtn.callback      = clickRedraw;

      btnInfos.Add( startBtn );
      btnInfos.Add( redrawBtn );
      var dialog        = gm.uiController.dialogController.showBattleRedrawDialog( cmDataList, title, desc, btnInfos, true );
      EventDelegate.Set( dialog.viewBattlefieldButton.onClick, clickView );
    }
    else {
      desc  = loc.Get( descTextKey );
      btnInfos.Add( startBtn );
      gm.uiController.dialogController.showBattleRedrawDialog( cmDataList, title, desc, btnInfos, false );
    }
  }

  /// <summary>
  /// Clamps a negative redrawCount to 0, copies it into the saved data and saves, so no later
  /// redraw is offered. It expects getBattlefieldData to return data.
  /// </summary>
  void clickStart() {
    gm.uiController.dialogController.hideTopDialog();

    var bd              = gm.getBattlefieldData();
    if( gm.dungeonData.redrawCount < 0 ) {
      gm.dungeonData.redrawCount  = 0;
    }
    bd.dungeonData.redrawCount  = gm.dungeonData.redrawCount;
    gm.saveBattlefieldData( bd );
    isFinished          = true;
  }

  /// <summary>
  /// The server answer goes to requestRedrawOK on success or to handleRedrawError on failure.
  /// </summary>
  void clickRedraw() {
    gm.uiController.dialogController.hideTopDialog();
    gm.uiController.dialogController.showConnecting();
    var bd   = gm.getBattlefieldData();
    MissionPostman.instance.requestRedraw( bd.battleId, requestRedrawOK, handleRedrawError );
  }

  /// <summary>
  /// Closes the dialog and restores battlefield input; the start button reopens the dialog through
  /// the handler set in coHeroDrawChessman.
  /// </summary>
  void clickView() {
    gm.uiController.dialogController.hideTopDialog();
    NGUITools.SetActiveSelf( gm.uiController.startButton.gameObject, true );
    gm.uiController.showPassTip();
    enableClickBattlefield();
  }

  void requestRedrawOK( int redrawCount ) {
    gm.uiController.dialogController.hideConnectionDialog();
    gm.StartCoroutine( startRedrawFlow( redrawCount ) );
  }

  void handleRedrawError( ServerConnection.ErrorCode errorCode,
                          string                     code,
                          string                     errorMessage ) {
    // clickRedraw is passed as the first action; the second closes the connection dialog and then
    // runs clickStart.
    gm.handleError( errorCode, code, errorMessage,
                    clickRedraw, () => {
                     gm.uiController.dialogController.hideConnectionDialogThen( clickStart );
                    } );
  }

  /// <summary>
  /// Stores the count the server returned, redraws and waits for the draw to be accepted. It then
  /// rebuilds the saved hero chessman list as hand ids followed by stack ids, saves, and reopens
  /// the dialog with redraw turned off.
  /// </summary>
  IEnumerator startRedrawFlow( int redrawCount ) {
    gm.dungeonData.redrawCount  = redrawCount;
    var bd                      = gm.getBattlefieldData();

    yield return new WaitForSeconds( 0.5f );

    drawDone    = false;
    gm.hero.redrawFullChessman( gm, validateHeroHand );

    do {
      yield return null;  // Wait till redraw is done
    } while( !drawDone );

    bd.dungeonData.redrawCount      = redrawCount;
    var heroChessmanIdList  = new List<string>();
    for( int i = 0; i < gm.hero.hand.Count; ++i ) {
      // Empty hand slots are skipped; only drawn chessmen are listed.
      if( gm.hero.hand[i] != null ) {
        heroChessmanIdList.Add( gm.hero.hand[i].id );
      }
    }
    for( int i = 0; i < gm.hero.stack.Count; ++i ) {
      heroChessmanIdList.Add( gm.hero.stack[i].id );
    }
    bd.dungeonData.heroChessmanList = heroChessmanIdList.ToArray();

    gm.saveBattlefieldData( bd );

    canRedraw   = false;
    showRedrawDialog( "bf_redraw_finished_desc" );
  }
  #endregion

  #region Private
  /// <summary>
  /// Reads GamePlayManager.instance rather than the gm field; disableClickBattlefield below does
  /// the reverse steps.
  /// </summary>
  void enableClickBattlefield() {
    var gm  = GamePlayManager.instance;

    gm.uiController.enableBattlefieldUIEvent();
    gm.uiController.enableTopButton();
    gm.hero.releaseLeaderUI();
    gm.hero.enableHandChessmanDetail();
  }

  void disableClickBattlefield() {
    var gm  = GamePlayManager.instance;

    gm.uiController.disableBattlefieldUIEvent();
    gm.uiController.disableTopButton();
    gm.hero.holdLeaderUI();
    gm.hero.inactivateHandChessman();
  }
  #endregion
}
