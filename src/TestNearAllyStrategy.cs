/*
 * Drives gameplay tests of the strategy named "NearAllyStrategy" as coroutines. Each case lays out
 * pieces with resetBattlefield, gives the dungeon a one-piece hand and a one-entry strategy list,
 * and yields on pass("battleStart"). It then inspects either the cell where the newest unit landed
 * or whether checkCurrentChessman accepts the hand piece. Placement cases pass when the landing
 * cell is a free cell touching a Dungeon-camp unit, diagonals included. Each case ends by waiting
 * for "heroIdle", so the next group starts from that state, and defaultData builds every piece the
 * cases use.
 */
using UnityEngine;
using System.Collections;

public class TestNearAllyStrategy : GamePlayTestScript {
  /// <summary>
  /// Waits once for "heroIdle", then runs the five groups strictly one after another, since each
  /// case is awaited through StartCoroutine between its startTestCaseGroup and endTestCaseGroup
  /// calls.
  /// </summary>
  public override IEnumerator startTest() {
    yield return waitForState("heroIdle");

    startTestCaseGroup("Test with only friends on field");
    yield return StartCoroutine(testWithFriendsOnField());
    endTestCaseGroup();

    startTestCaseGroup("Test with only enemies on field");
    yield return StartCoroutine(testWithEnemiesOnField());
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
  /// Three Dungeon-camp allies fill three cells of the corner 3x3 block, so the strategy has allies
  /// to sit beside and the landing cell can be checked.
  /// </summary>
  IEnumerator testWithFriendsOnField() {
    Vector3[] points = new Vector3[3] {new Vector3(0,1), new Vector3(1,0), new Vector3(1,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
    // Board units get their stats from customize, the JSON form of defaultData; here hp equals
    // maxHp (4 of 4), so every ally is at full health.
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
    startData[2].customize = defaultData("1", 2f, 4f, 4f).toJson();
    resetBattlefield(startData);

    // The hand holds one piece with id "0", the same id the strategy's chesspieces list names
    // below.
    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    // A single strategy entry: its name picks the placement rule under test and chesspieces names
    // the hand ids it applies to.
    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    // Allowed cells are the free neighbours, diagonals included, of the allies at (0,1), (1,0),
    // (1,1): the 3x3 block from (0,0) to (2,2) minus those three cells leaves exactly these six.
    Vector3[] willBePutPoints = new Vector3[6] {
      new Vector3(0, 0), new Vector3(0, 2), new Vector3(1, 2),
      new Vector3(2, 0), new Vector3(2, 1), new Vector3(2, 2),
    };

    yield return pass("battleStart");
    // The last unit in sortByOrder is read as the piece just placed from the hand.
    var chessmanList = gm.bf.unitController.sortByOrder();
    test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near allies");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Same layout as the friends case, but every unit is in the Hero camp, so there is no ally to
  /// stand next to.
  /// </summary>
  IEnumerator testWithEnemiesOnField() {
    Vector3[] points = new Vector3[3] {new Vector3(0,1), new Vector3(1,0), new Vector3(1,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
    startData[0].customize = defaultData("1", 2f, 4f, 4f).toJson();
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
    strategyData[0].name = "NearAllyStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    yield return pass("battleStart");
    // Instead of looking at the board, asks the strategy directly whether it accepts hand[0]; with
    // no allies present the expected answer is false.
    test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");

    yield return waitForState("heroIdle");
  }

  IEnumerator testWithFriendsAndEnemiesOnField() {
    // Two allies at (0,1) and (1,1), and two Hero units at (3,1) and (4,1) on the same row.
    Vector3[] points = new Vector3[4] {new Vector3(0,1), new Vector3(1,1), new Vector3(3,1), new Vector3(4,1)};
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
    startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
    startData[0].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
    startData[1].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
    startData[2].customize = defaultData("1", 2f, 4f, 4f).toJson();
    startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
    startData[3].customize = defaultData("1", 2f, 4f, 4f).toJson();
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    // The 3x3 block (0,0)-(2,2) minus the two ally cells gives these seven; cells next to only the
    // Hero units, such as (3,0) or (4,2), are not allowed, while the (2,*) cells qualify through
    // the ally at (1,1).
    Vector3[] willBePutPoints = new Vector3[7] {
      new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0),
      new Vector3(2, 1),
      new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 2),
    };

    yield return pass("battleStart");
    var chessmanList = gm.bf.unitController.sortByOrder();
    test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near allies");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Passing null to resetBattlefield starts with no units at all, so, as in the enemies-only case,
  /// the strategy should reject the hand piece.
  /// </summary>
  IEnumerator testWithNoUnitOnField() {
    resetBattlefield(null);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    yield return pass("battleStart");
    test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");

    yield return waitForState("heroIdle");
  }

  IEnumerator testWithFullBoard() {
    Vector3[] points = new Vector3[25];
    DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
    // Fills all 25 cells from (0,0) to (4,4); index = x * 5 + y gives each cell its own slot, e.g.
    // (2,3) goes to 13.
    for (int x = 0; x < 5; ++x) {
      for (int y = 0; y < 5; ++y) {
        int index = x * 5 + y;
        points[index] = new Vector3(x, y);
        startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
        // Board units get maxHp 99, unlike the hand piece's 4, so the two kinds can be told apart
        // afterwards.
        startData[index].customize = defaultData("0", 2f, 99, 99).toJson();
      }
    }
    resetBattlefield(startData);

    System.Collections.Generic.List<ChessmanData> handChesspieceData = new System.Collections.Generic.List<ChessmanData>();
    handChesspieceData.Add(defaultData("0", 2f, 4, 4));
    resetDungeonHand(handChesspieceData, null);

    DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
    strategyData[0] = new DungeonData.StrategyData();
    strategyData[0].name = "NearAllyStrategy";
    strategyData[0].chesspieces = new string[]{"0"};
    resetDungeonStrategy(strategyData);

    yield return pass("battleStart");
    var chessmanList = gm.bf.unitController.sortByOrder();
    // With no free cell nothing should be placed, so the last entry of sortByOrder is still a
    // board unit with maxHp 99 rather than the hand piece's 4.
    test(chessmanList[chessmanList.Count - 1].maxHp, 99f, "Should not put if the board is full");

    yield return waitForState("heroIdle");
  }

  /// <summary>
  /// Builds a Unit-type ChessmanData with fixed atlas and sprite, power copied into originalPower,
  /// the given hp and maxHp, and one ChessmanAction component named "MoveToBattlefield"; used for
  /// hand pieces directly and, through toJson, for board units' customize data.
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
