/*
 * Runs GoodPositionToCombatWithCapabilityStrategy through scripted battles as a chain of
 * coroutines. Each case lays out the field with resetBattlefield, fills the dungeon hand from
 * testData and installs the strategy with a "capabilities" parameter. It then passes battleStart
 * and checks where the newly placed unit stands. Field units come from the ChessmanData builders
 * at the end, serialized to JSON into each start entry, so a hero can carry a named condition or
 * component for the capabilities list to match. Every case ends by waiting for heroIdle, the state
 * the next case expects to start from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestGoodPositionToCombatWithCapabilityStrategy : GamePlayTestScript
{
	#region implement abstract inherited methods
	/// <summary>
	/// Entry coroutine. Each case is awaited through yield return StartCoroutine, so one case
	/// finishes before the next begins and its results are logged under the group opened just
	/// before it.
	/// </summary>
	public override IEnumerator startTest ()
	{
		// Waiting here first puts the first case in the same heroIdle state that every case leaves
		// behind, so no case depends on which one ran before it.
		yield return waitForState ("heroIdle");

		startTestCaseGroup ("Test with AttackNearOne");
		yield return StartCoroutine (testWithAttackNearOne ());
		endTestCaseGroup ();
		startTestCaseGroup ("Test with PenetrationAttack");
		yield return StartCoroutine (testWithPenetrationAttack ());
		endTestCaseGroup ();
		startTestCaseGroup ("Test with RemoteAttack");
		yield return StartCoroutine (testWithRemoteAttack ());
		endTestCaseGroup ();
		startTestCaseGroup ("Test with no unit on field");
		yield return StartCoroutine (testWithNoUnitOnField ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test setting capabilities");
		yield return StartCoroutine (testSettingOneCondition ());
		yield return StartCoroutine (testSettingThreeConditions ());
		yield return StartCoroutine (testSettingOneComponent ());
		yield return StartCoroutine (testSettingThreeComponents ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test with skip rate");
		// Rates 0 and 1 are the two ends; 0.5 and 0.2 are values in between. Each call rebuilds
		// the same layout from scratch.
		yield return StartCoroutine (testWithSkipRate (0));
		yield return StartCoroutine (testWithSkipRate (1));
		yield return StartCoroutine (testWithSkipRate (0.5f));
		yield return StartCoroutine (testWithSkipRate (0.2f));
		endTestCaseGroup ();

		startTestCaseGroup ("Test with full board");
		yield return StartCoroutine (testWithFullBoard ());
		endTestCaseGroup ();
	}
	#endregion

	#region Test cases
	/// <summary>
	/// Only one hero has Stunned, at (4,0); the card fights with AttackNearOne, so the placement
	/// must touch that hero.
	/// </summary>
	IEnumerator testWithAttackNearOne () {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (4, 0),
			new Vector3 (0, 4),
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		// The dungeon's own stunned unit at (0,0) acts as a decoy. Its neighbours (1,0), (0,1) and
		// (1,1) are not in the expected list, so a Stunned unit of the dungeon's own camp must not
		// attract placement.
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = stunnedData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = stunnedData (0, 4, 4).toJson ();
		// These two heroes lack Stunned, one plain and one with Taunt, so only the hero at (4,0)
		// matches the capability.
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = tauntData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		// The card has power 2 and melee combat, and no extra range parameter. Its id "0" is the
		// name listed in the strategy's chesspieces.
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		// A single capability name. The three-name tests pass a comma-separated list through this
		// same key.
		strategyData [0].param ["capabilities"] = "Stunned";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (3, 0),
			new Vector3 (3, 1),
			new Vector3 (4, 1)
		};
		// The expected cells are the three cells touching (4,0) with x and y in 0..4, including
		// the diagonal (3,1).
		yield return pass ("battleStart");
		// The check takes the last unit in sortByOrder as the one the strategy just placed, so it
		// depends on a newly placed unit sorting last.
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on near enemies with stunned");
		yield return waitForState ("heroIdle");
	}

	/// <summary>
	/// The heroes stand in a row along y=0 with the stunned one at the far end, (4,0), behind a
	/// plain hero at (2,0) and a taunting one at (3,0). The stunned units at (0,0) and (1,0) belong
	/// to the dungeon camp.
	/// </summary>
	IEnumerator testWithPenetrationAttack () {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (1, 0),
			new Vector3 (2, 0),
			new Vector3 (3, 0),
			new Vector3 (4, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = stunnedData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = stunnedData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = tauntData (0, 4, 4).toJson ();
		startData [4] = new DungeonChessmanStartData ("0", points [4], DCPlayer.Camp.Hero);
		startData [4].customize = stunnedData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		// testData adds range "4" for PenetrationAttack.
		cardsData.Add (testData ("0", 2, 4, 4, "PenetrationAttack"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Stunned";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (4, 1),
			new Vector3 (4, 2),
			new Vector3 (4, 3),
			new Vector3 (4, 4)
		};
		// The expected cells are the column x=4 from y=1 to y=4. Their distance from the stunned
		// hero at (4,0) is 1 to 4, within range 4, while every cell on y=0 is already taken.
		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on where can attack enemies with stunned");
		yield return waitForState ("heroIdle");
	}

	IEnumerator testWithRemoteAttack () {
		// Setup battlefield
		Vector3[] points = new Vector3[10];
		// One pass fills both rows: i runs 0..4, writing (i,0) at index i and (i,3) at index i+5.
		// For example, i=2 gives (2,0) at index 2 and (2,3) at index 7.
		for (int i = 0; i < points.Length / 2; i++) {
			points [i] = new Vector3 (i, 0);
			points [i + points.Length / 2] = new Vector3 (i, 3);
		}
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		// The heroes fill row y=0, and only the one at (0,0) has Stunned.
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = stunnedData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = defaultData (0, 4, 4).toJson ();
		startData [4] = new DungeonChessmanStartData ("0", points [4], DCPlayer.Camp.Hero);
		startData [4].customize = defaultData (0, 4, 4).toJson ();
		// Every dungeon unit on row y=3 is stunned, but they share the dungeon's camp. The
		// expected cells ignore them.
		for (int i = 5; i < points.Length; i++) {
			startData [i] = new DungeonChessmanStartData ("0", points [i], DCPlayer.Camp.Dungeon);
			startData [i].customize = stunnedData (0, 4, 4).toJson ();
		}
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		// testData adds range "2" for RemoteAttack.
		cardsData.Add (testData ("0", 2, 4, 4, "RemoteAttack"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Stunned";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (0, 1),
			new Vector3 (1, 1),
			new Vector3 (2, 1),
			new Vector3 (0, 2),
			new Vector3 (1, 2),
			new Vector3 (2, 2)
		};
		// Only rows y=1 and y=2 are free. The expected cells are x 0..2 on those rows, each within
		// 2 steps of (0,0) on both axes; for example, (2,2) is 2 along x and 2 along y.
		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on where can attack enemies with stunned");
		yield return waitForState ("heroIdle");
	}

	/// <summary>
	/// Edge case with nothing on the field, so no enemy can have the named capability.
	/// </summary>
	IEnumerator testWithNoUnitOnField() {
		// Setup battlefield
		resetBattlefield (null);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Stunned";
		resetDungeonStrategy (strategyData);

		// Start test
		yield return pass ("battleStart");
		// The strategy check is called directly on the first card in hand once battleStart has
		// passed. It is expected to return false because no enemy carries Stunned.
		test (gm.dungeon.dungeonStrategy [0].checkCurrentChessman (gm, gm.dungeon, gm.dungeon.hand [0]), false,
			"Dungeon hand doesn't match the strategy");
		yield return waitForState ("heroIdle");
	}
	#endregion

	#region Testing capabilities
	/// <summary>
	/// Same layout and expectation as testWithAttackNearOne, counted here as the one-condition case
	/// of the capabilities group.
	/// </summary>
	IEnumerator testSettingOneCondition () {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (4, 0),
			new Vector3 (0, 4),
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = stunnedData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = stunnedData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = tauntData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Stunned";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (3, 0),
			new Vector3 (3, 1),
			new Vector3 (4, 1)
		};
		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on near enemies with stunned");
		yield return waitForState ("heroIdle");
	}

	/// <summary>
	/// Three heroes sit in three corners, each with a different condition: Stunned at (4,0),
	/// Stealth at (0,4) and Taunt at (4,4). All three names are requested.
	/// </summary>
	IEnumerator testSettingThreeConditions () {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (4, 0),
			new Vector3 (0, 4),
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = stunnedData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = stunnedData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = stealthData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = tauntData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		// The names are listed in a different order from the heroes. A hero matching any one of
		// the names should count.
		strategyData [0].param ["capabilities"] = "Stunned,Taunt,Stealth";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (3, 0),
			new Vector3 (3, 1),
			new Vector3 (4, 1),
			new Vector3 (0, 3),
			new Vector3 (1, 3),
			new Vector3 (1, 4),
			new Vector3 (3, 3),
			new Vector3 (3, 4),
			new Vector3 (4, 3)
		};
		// The accepted cells are the union of the three corner neighbourhoods: (3,0), (3,1), (4,1)
		// for (4,0); (0,3), (1,3), (1,4) for (0,4); (3,3), (3,4), (4,3) for (4,4). Any one of the
		// nine passes.
		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on near enemies with the conditions");
		yield return waitForState ("heroIdle");
	}

	/// <summary>
	/// Same layout as the one-condition case, but the match is on a component name instead of a
	/// condition. Plunder is on the dungeon unit at (0,0) and on the hero at (4,0).
	/// </summary>
	IEnumerator testSettingOneComponent () {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (4, 0),
			new Vector3 (0, 4),
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = plunderData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = plunderData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		// Shackle is not requested, so this hero at (4,4) must not attract placement.
		startData [3].customize = shackleData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Plunder";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (3, 0),
			new Vector3 (3, 1),
			new Vector3 (4, 1)
		};
		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on near enemies with plunder");
		yield return waitForState ("heroIdle");
	}

	/// <summary>
	/// Each of the three heroes carries a component with a different trigger type:
	/// DidEnterBattlefield Plunder, BattleStart Shackle and BattleEnd Heal.
	/// </summary>
	IEnumerator testSettingThreeComponents () {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (4, 0),
			new Vector3 (0, 4),
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = plunderData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = plunderData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = shackleData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = healData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		strategyData [0].skipRate = 0;
		strategyData [0].param = new Dictionary<string, string> ();
		// Matching is by component name, whatever trigger type the component has. All three heroes
		// count, giving the same nine accepted cells as the three-condition case.
		strategyData [0].param ["capabilities"] = "Plunder,Shackle,Heal";
		resetDungeonStrategy (strategyData);

		// Start test
		Vector3[] willBePutPoints = new Vector3[] {
			new Vector3 (3, 0),
			new Vector3 (3, 1),
			new Vector3 (4, 1),
			new Vector3 (0, 3),
			new Vector3 (1, 3),
			new Vector3 (1, 4),
			new Vector3 (3, 3),
			new Vector3 (3, 4),
			new Vector3 (4, 3)
		};
		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		test (isPointValid (chessmanList [chessmanList.Count - 1].point, willBePutPoints), true, 
			"Should put on near enemies with the components");
		yield return waitForState ("heroIdle");
	}
	#endregion
	#region Testing skip rate
	/// <summary>
	/// Same four-unit layout, with Taunt as the only capability, so only the hero at (4,4) matches.
	/// The rate under test is the only value that changes between calls.
	/// </summary>
	IEnumerator testWithSkipRate (float rate) {
		// Setup battlefield
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0),
			new Vector3 (4, 0),
			new Vector3 (0, 4),
			new Vector3 (4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = stunnedData (0, 4, 4).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = stunnedData (0, 4, 4).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = defaultData (0, 4, 4).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Hero);
		startData [3].customize = tauntData (0, 4, 4).toJson ();
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		// Make sure when hand is empty and all cards are sent
		cardsData.Add (testData ("0", 0, 4, 4, "AttackNearOne"));
		// Three cards with powers 0, 1 and 2, matching the three rounds below, so the hand can run
		// empty over the case.
		cardsData.Add (testData ("0", 1, 4, 4, "AttackNearOne"));
		cardsData.Add (testData ("0", 2, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		// The only value that differs between the four calls of this case.
		strategyData [0].skipRate = rate;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Taunt";
		resetDungeonStrategy (strategyData);

		// Start test
		yield return pass ("battleStart");
		yield return waitForState ("heroIdle");
		// Three battleStart-to-heroIdle rounds run back to back, one for each card queued in the
		// hand.
		yield return pass ("battleStart");
		yield return waitForState ("heroIdle");
		yield return pass ("battleStart");
		yield return waitForState ("heroIdle");
	}
	#endregion

	#region Testing board boundaries
	/// <summary>
	/// Every cell with x and y in 0..4 holds a taunting hero. Taunt is requested, so a matching
	/// enemy exists, but no cell is free.
	/// </summary>
	IEnumerator testWithFullBoard () {
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		for (int x = 0; x < 5; x++) {
			for (int y = 0; y < 5; y++) {
				// Row-major index with 5 cells per x. For example, (2,3) gives 2*5+3 = 13, so all
				// 25 slots from 0 to 24 are filled exactly once.
				int index = x * 5 + y;
				points [index] = new Vector3 (x, y);
				startData [index] = new DungeonChessmanStartData ("0", points [index], DCPlayer.Camp.Hero);
				startData [index].customize = tauntData (0, 4, 4).toJson ();
			}
		}
		resetBattlefield (startData);

		// Setup dungeon hand
		List<ChessmanData> cardsData = new List<ChessmanData> ();
		cardsData.Add (testData ("0", 0, 4, 4, "AttackNearOne"));
		resetDungeonHand (cardsData);

		// Setup dungeon strategy
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData [0] = new DungeonData.StrategyData ();
		strategyData [0].name = "GoodPositionToCombatWithCapabilityStrategy";
		strategyData [0].chesspieces = new string[] { "0" };
		// Unlike the other fixed cases, this one sets skip rate 1.
		strategyData [0].skipRate = 1;
		strategyData [0].param = new Dictionary<string, string> ();
		strategyData [0].param ["capabilities"] = "Taunt";
		resetDungeonStrategy (strategyData);

		yield return pass ("battleStart");
		List<Chessman> chessmanList = gm.bf.unitController.sortByOrder ();
		// Passes if the last unit in sort order is still a hero, that is, no dungeon unit was
		// added on the full board.
		test (chessmanList [chessmanList.Count - 1].camp, DCPlayer.Camp.Hero,
			"Should not put if the board is full");
		yield return waitForState ("heroIdle");
	}
	#endregion

	#region Util methods
	/// <summary>
	/// Plain unit with no components or conditions, the baseline for a hero that matches no
	/// capability. Like every builder here, it fixes id "0" and the same atlas and sprite, and
	/// copies power into originalPower.
	/// </summary>
	ChessmanData defaultData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		return data;
	}

	/// <summary>
	/// Builds a hand card from the given id, power and hp values, with two components. The
	/// ChessmanAction component is named "MoveToBattlefield", and the UnitCombat component takes
	/// the given combat name.
	/// </summary>
	ChessmanData testData (string id, float power, float hp, float maxHp, string combatName) {
		ChessmanData data = new ChessmanData ();
		data.id = id;
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData (),
			new ChessmanComponentData ()
		};
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		data.components [1].type = ChessmanComponent.Type.UnitCombat;
		data.components [1].name = combatName;
		// Only these two combat names get a range parameter: "4" for PenetrationAttack and "2" for
		// RemoteAttack. Any other name, such as AttackNearOne, leaves param unset.
		if (combatName == "PenetrationAttack") {
			data.components [1].param = new Dictionary<string, string> ();
			data.components [1].param ["range"] = "4";
		}
		if (combatName == "RemoteAttack") {
			data.components [1].param = new Dictionary<string, string> ();
			data.components [1].param ["range"] = "2";
		}
		return data;
	}

	/// <summary>
	/// Unit with one BattleEnd component named "Heal", carrying an "amount" of "1". It is used as a
	/// component match in the three-component case.
	/// </summary>
	ChessmanData healData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData ()
		};
		data.components [0].type = ChessmanComponent.Type.BattleEnd;
		data.components [0].name = "Heal";
		data.components [0].param = new Dictionary<string, string> ();
		data.components [0].param ["amount"] = "1";
		return data;
	}

	/// <summary>
	/// Unit with one BattleStart component named "Shackle", with no parameters. It is a
	/// non-matching hero in the one-component case and a matching one in the three-component case.
	/// </summary>
	ChessmanData shackleData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData ()
		};
		data.components [0].type = ChessmanComponent.Type.BattleStart;
		data.components [0].name = "Shackle";
		return data;
	}

	/// <summary>
	/// Unit with one DidEnterBattlefield component named "Plunder". It is placed on both camps so
	/// that only the enemy copy should count.
	/// </summary>
	ChessmanData plunderData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData ()
		};
		data.components [0].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components [0].name = "Plunder";
		return data;
	}

	/// <summary>
	/// Unit whose only condition is "Stunned", with no components. It is used on both camps to
	/// check that only enemies are matched.
	/// </summary>
	ChessmanData stunnedData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[] { new ConditionData () };
		data.conditions [0].name = "Stunned";
		return data;
	}

	/// <summary>
	/// Unit whose only condition is "Taunt". It is a non-matching hero in the Stunned cases and the
	/// target in the skip-rate and full-board cases.
	/// </summary>
	ChessmanData tauntData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[] { new ConditionData () };
		data.conditions [0].name = "Taunt";
		return data;
	}
	/// <summary>
	/// Unit whose only condition is "Stealth", used only in the three-condition case.
	/// </summary>
	ChessmanData stealthData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[] { new ConditionData () };
		data.conditions [0].name = "Stealth";
		return data;
	}
	#endregion
}
