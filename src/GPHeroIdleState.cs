/*
 * Waits for hero input: enter posts "heroIdle", activates the hand chessmen and the leader, and
 * shows the pass tip only when the hero cannot do anything.
 */
using UnityEngine;
using Nomads;

public class GPHeroIdleState : FSMState<GamePlayManager> {
  private GamePlayManager gm;

  #region FSMState implements
  public void enter( GamePlayManager owner ) {
    gm  = owner;

    NotificationCenter.DefaultCenter().postNotification( "heroIdle", gm, null );
    gm.hero.activateHandChessman();
    gm.hero.activateLeader();

    if( gm.hero.canDoSomething() ) {
      gm.uiController.hidePassTip();
    }
    else {
      gm.uiController.showPassTip();
    }
  }

  public void update( GamePlayManager owner ) {

  }

  public void exit( GamePlayManager owner ) {

  }
  #endregion
}
