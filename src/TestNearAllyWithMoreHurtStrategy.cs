/*
 * Drives gameplay tests of the strategy named "NearAllyWithMoreHurtStrategy", expecting the hand
 * piece to land beside a hurt Dungeon-camp unit, where hurt means hp below maxHp, e.g. 2 of 4.
 * Each case builds a board with resetBattlefield, a one-piece hand and a one-entry strategy list.
 * After the battle start it checks the newest unit's cell against the free neighbours (diagonals
 * included) of hurt allies, or checks that checkCurrentChessman rejects the hand piece. Each case
 * closes by waiting for "heroIdle", so the next group starts from there.
 */
using UnityEngine;
using System.Collections;

public class TestNearAllyWithMoreHurtStrategy : GamePlayTestScript {
  /// <summary>
  /// Six groups run in order after one initial wait for "heroIdle", each awaited through
  /// StartCoroutine between startTestCaseGroup and endTestCaseGroup.
  /// </summary>
  public override IEnumerator startTest() {
    yield return waitForState("heroIdle");

    startTestCaseGroup("Test with only friends on field");
    yield return StartCoroutine(testWithFriendsOnField());
    endTestCaseGroup();

    startTestCaseGroup("Test with only enemies on field");
    yield return StartCoroutine(testWithEnemiesOnField());
    endTestCaseGroup();

    startTestCaseGroup("Test with hurt friends and health friends");
    yield return StartCoroutine(testWithHurtFriendsAndHealthFriends());
    endTestCaseGroup();

    startTestCaseGroup("Test with friends and enemies on field");
    yield return StartCoroutine(testWithFriendsAndEnemiesOnField());
    endTestCaseGroup();
    
    startTestCaseGroup("Test with no unit on field");
    yield return StartCoroutine(testWithNoUnitOnField());
    endTestCaseGroup();
    
    startTestCaseGroup("Test with full board");
    yield return StartCoroutine(testWithFullBoard());
    endTestCaseGroup();
  }

  /// <summary>
  /// One hurt ally at (0,1) with hp 2 of 4, and two unhurt allies at (1,0) and (1,1) with 4 of 4.
  /// </summary>
  IEnumerator testWithFriendsOnField() {
    Vector3[] points = new Vector3[3] {new Vector3(0,1), new Vector3(1,0), new Vector3(1,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultData("1", 2f, 4f, 4f).toJson();
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    // The hand piece is at full health (4 of 4) and carries id "0", the id listed in the
    // strategy's chesspieces.
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyWithMoreHurtStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    // Only the free neighbours of the hurt ally (0,1) count: of (0,0), (0,2), (1,0), (1,1), (1,2),
    // two are occupied, leaving three; cells such as (2,0) that touch only unhurt allies are
    // excluded.
    Vector3[] willBePutPoints = new Vector3[3] {
      new Vector3(0, 0), new Vector3(0, 2), new Vector3(1, 2),
    };

    yield return pass("battleStart");
    var chessmanList = gm.bf.unitController.sortByOrder();
    test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near hurt allies");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Same cells and health as the friends case but all in the Hero camp, so the hurt unit at (0,1)
  /// is an enemy and does not count as a hurt ally.
  /// </summary>
  IEnumerator testWithEnemiesOnField() {
    Vector3[] points = new Vector3[3] {new Vector3(0,1), new Vector3(1,0), new Vector3(1,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
    startData[2].customize = defaultData("1", 2f, 4f, 4f).toJson();
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyWithMoreHurtStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    yield return pass("battleStart");
    // Asks the strategy directly whether it accepts hand[0]; the expected answer is false because
    // no Dungeon-camp unit is on the board.
    test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");

    yield return waitForState("heroIdle");
  }

  IEnumerator testWithHurtFriendsAndHealthFriends() {
    // Three hurt allies in the corner at (0,1), (1,0), (1,1) and three unhurt allies at (3,0),
    // (3,1), (4,1).
    Vector3[] points = new Vector3[6] {new Vector3(0,1), new Vector3(1,0), new Vector3(1,1), new Vector3(3,0), new Vector3(3,1), new Vector3(4,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[6];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
    startData[3].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
    startData[4].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
    startData[5].customize = defaultData("1", 2f, 4f, 4f).toJson();
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyWithMoreHurtStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    // The free neighbours of the hurt group are the 3x3 block (0,0)-(2,2) minus its three cells,
    // giving these six; (2,0) and (2,1) also touch unhurt allies but qualify through the hurt
    // ones, while (3,2), (4,0), (4,2) touch only unhurt allies and are left out.
    Vector3[] willBePutPoints = new Vector3[6] {
      new Vector3(0, 0), new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 0), new Vector3(2, 1), new Vector3(2, 2),
    };

    yield return pass("battleStart");
    var chessmanList = gm.bf.unitController.sortByOrder();
    test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near hurt allies");

    yield return waitForState("heroIdle");
  }

  IEnumerator testWithFriendsAndEnemiesOnField() {
    // Only (0,1) is an ally; the hurt units at (2,1), (3,1), (4,1) are in the Hero camp, so their
    // low hp must not attract the piece.
    Vector3[] points = new Vector3[4] {new Vector3(0,1), new Vector3(2,1), new Vector3(3,1), new Vector3(4,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
    startData[1].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
    startData[2].customize = defaultData("1", 2f, 2f, 4f).toJson();
    startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
    startData[3].customize = defaultData("1", 2f, 2f, 4f).toJson();
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyWithMoreHurtStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    // These are the five free neighbours of (0,1); the (1,*) cells also touch the enemy at (2,1)
    // but are allowed because they touch the ally, whereas a landing on (2,2) or (3,0) fails the
    // test.
    Vector3[] willBePutPoints = new Vector3[5] {
      new Vector3(0, 0), new Vector3(0, 2), 
      new Vector3(1, 0), new Vector3(1, 1), new Vector3(1, 2)
    };

    yield return pass("battleStart");
    var chessmanList = gm.bf.unitController.sortByOrder();
    test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near hurt allies");

    yield return waitForState("heroIdle");
  }

  IEnumerator testWithNoUnitOnField() {
    // A null start list leaves the board empty, so there is no hurt ally and the hand piece should
    // be rejected.
    resetBattlefield(null);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyWithMoreHurtStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    // Unlike the other cases, this one yields on pass("dungeonStart") and then waits for the
    // "battleStart" state before querying the strategy.
    yield return pass("dungeonStart");
    yield return waitForState("battleStart");
    test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");

    yield return waitForState("heroIdle");
  }

  IEnumerator testWithFullBoard() {
    Vector3[] points = new Vector3[25];
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
    // Fills all 25 cells; index = x * 5 + y gives each cell its own slot, e.g. (4,4) goes to 24.
    for (int x = 0; x < 5; ++x) {
      for (int y = 0; y < 5; ++y) {
        int index = x * 5 + y;
        points[index] = new Vector3(x, y);
        startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
        // Every board unit is hurt (hp 1 of 4), so hurt allies exist but no free cell is left next
        // to any of them.
        startData[index].customize = defaultData("0", 2f, 1, 4).toJson();
      }
    }
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyWithMoreHurtStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    yield return pass("battleStart");
    var chessmanList = gm.bf.unitController.sortByOrder();
    // Reads the last unit of sortByOrder, which the other cases take as the placed piece; hp below
    // maxHp shows it is a hurt board unit, not the full-health (4 of 4) hand piece, so nothing was
    // placed.
    test(chessmanList[chessmanList.Count - 1].hp < chessmanList[chessmanList.Count - 1].maxHp, true, "Should not put if the board is full");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Builds a Unit-type ChessmanData with the given power (also stored as originalPower), hp and
  /// maxHp, and one ChessmanAction component named "MoveToBattlefield"; setting hp below maxHp here
  /// is what makes a board unit hurt in these cases.
  /// </summary>
  ChessmanData defaultData(string id, float power, float hp, float maxHp) {
    ChessmanData data = new ChessmanData();
    data.id = id;
    data.type = Chessman.ChessmanType.Unit;
    data.atlas = "chessman atlas 0";
    data.sprite = "chessman 0";
    data.power = data.originalPower = power;
    data.hp = hp;
    data.maxHp = maxHp;
    data.components = new ChessmanComponentData[1];
    data.components[0] = new ChessmanComponentData();
    data.components[0].type = ChessmanComponent.Type.ChessmanAction;
    data.components[0].name = "MoveToBattlefield";
    return data;
  }
}
