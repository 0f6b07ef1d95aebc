/*
 * Builds both players from dungeonData on enter. The hero is built from its leader and chessman id
 * lists. The dungeon is built from an optional single dungeon hero id and its chessman list,
 * followed by its strategy and the chests. isFinished is set right away, but update waits until
 * the resource pool is ready and then switches once to "initMarch".
 */
using UnityEngine;
using System.Collections.Generic;
using Nomads;

public class GPInitState : FSMState<GamePlayManager> {
  private GamePlayManager gm;
  private bool            isFinished;
  private bool            resourceLoaded;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    isFinished  = false;
    gm          = owner;

    gm.holdUI();

    // Init hero
    gm.hero.init( gm, DCPlayer.Camp.Hero,
                  chessmanListToStackData( gm.dungeonData.heroLeaderList ), chessmanListToStackData( gm.dungeonData.heroChessmanList ),
                  gm.dungeonData.playerMaxCampHp );

    // Init Dungeon
    string[] dungeonHero  = null;
    // A dungeon hero, and its behavior, is set only when the id is non-empty; otherwise the
    // dungeon gets an empty hero list.
    if( !string.IsNullOrEmpty( gm.dungeonData.dungeonHeroId ) ) {
      dungeonHero = new string[]{ gm.dungeonData.dungeonHeroId };
      if( gm.dungeonData.dungeonHeroBehavior != null ) {
        gm.dungeon.setDungeonHeroBehavior( gm.dungeonData.dungeonHeroBehavior );
      }
    }
    gm.dungeon.init( gm, DCPlayer.Camp.Dungeon,
                     chessmanListToStackData( dungeonHero ), chessmanListToStackData( gm.dungeonData.dungeonChessmanList ),
                     gm.dungeonData.dungeonMaxCampHp );

    gm.dungeon.setDungeonStrategy( gm.dungeonData.dungeonStrategy );
    gm.bf.chestController.init( gm.dungeonData );
    isFinished  = true;
  }

  public void update( GamePlayManager owner ) {
    if( isFinished && gm.resourcePool.isReady ) {
      isFinished  = false;
      gm.fsm.changeState( "initMarch" );
    }
  }

  public void exit( GamePlayManager owner ) {

  }
  #endregion

  #region Private
  /// <summary>
  /// A null list gives an empty list. Each id is resolved in order through ResourceLoader, so the
  /// output matches the input one to one.
  /// </summary>
  private List<ChessmanData> chessmanListToStackData( string[] idList ) {
    if( idList == null ) {
      return new List<ChessmanData>();
    }

    ResourceLoader   resLoader  = ResourceLoader.instance;
    var              stackData  = new List<ChessmanData>( idList.Length );
    for( int i = 0, imax = idList.Length; i < imax; ++i ) {
      stackData.Add( resLoader.getChessmanData( idList[i] ) );
    }

    return stackData;
  }
  #endregion
}
