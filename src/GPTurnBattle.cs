/*
 * On enter it only calls the castle controller's turnStart; update and exit do nothing.
 */
using UnityEngine;
using Nomads;

public class GPTurnBattle : FSMState<GamePlayManager> {
  private GamePlayManager gm;

  #region GamePlayState implements
  public void enter( GamePlayManager owner ) {
    gm  = owner;

    gm.bf.castleController.turnStart();
  }

  public void update( GamePlayManager owner ) {

  }

  public void exit( GamePlayManager owner ) {

  }
  #endregion
}
