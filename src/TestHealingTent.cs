/*
 * Checks the HealingTent component, a BattleStart effect whose amount depends on whether its
 * holder stands on a castle. Each case puts the tent holder at (2,2) and a patient with 1 of 4 hp
 * nearby, then varies the patient's camp, its distance and the castle's style. After pass advances
 * play, the test compares the patient's hp. The distinct amounts, 3 with a castle and 1 without,
 * let the final hp show which branch ran. A last case dispels the tent through a leader skill
 * before play continues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHealingTent : GamePlayTestScript {

	/// <summary>
	/// The seven groups run one after another, and each case calls resetBattlefield before placing
	/// its own pieces.
	/// </summary>
	public override IEnumerator startTest () {
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test on castle and friends around");
		yield return StartCoroutine(testOnCastleAndFriendsAround());
		endTestCaseGroup();

		startTestCaseGroup("Test on castle and enemies around");
		yield return StartCoroutine(testOnCastleAndEnemiesAround());
		endTestCaseGroup();

		startTestCaseGroup("Test on castle and friends faraway");
		yield return StartCoroutine(testOnCastleAndFriendsFaraway());
		endTestCaseGroup();

		startTestCaseGroup("Test without castle and friends around");
		yield return StartCoroutine(testWithoutCastleAndFriendsAround());
		endTestCaseGroup();

		startTestCaseGroup("Test without castle and enemies around");
		yield return StartCoroutine(testWithoutCastleAndEnemiesAround());
		endTestCaseGroup();
		
		startTestCaseGroup("Test without castle and friends faraway");
		yield return StartCoroutine(testWithoutCastleAndFriendsFaraway());
		endTestCaseGroup();		

		startTestCaseGroup("Test when dispelled");
		yield return StartCoroutine(testWhenDispelled());
		endTestCaseGroup();
	}

	/// <summary>
	/// The patient at (1,2) is on the tile next to the healer at (2,2), where the castle also
	/// stands. Starting at 1 hp, the with-castle amount gives 1 + 3 = 4, exactly maxHp, so a cap
	/// would not change the expected value.
	/// </summary>
	IEnumerator testOnCastleAndFriendsAround () {
		Vector3[] points = new Vector3[] {new Vector3(1, 2), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		// The castle is created after resetBattlefield, on the healer's tile of the rebuilt board.
		createCastle(castlePoints[0], 1, 1);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");
		test(c.hp, oldHp + amountWithCastle, "Chessman should be healed");
	}

	/// <summary>
	/// This is the same layout, but the patient belongs to the Dungeon camp, so its hp must stay at
	/// 1 even though the castle bonus is available.
	/// </summary>
	IEnumerator testOnCastleAndEnemiesAround () {
		Vector3[] points = new Vector3[] {new Vector3(1, 2), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		createCastle(castlePoints[0], 1, 1);
		
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");
		test(c.hp, oldHp, "Chessman shouldn't be healed");
	}

	/// <summary>
	/// The patient moves to (0,0), two steps diagonally from the healer, and the case expects no
	/// heal at that distance even with the castle present.
	/// </summary>
	IEnumerator testOnCastleAndFriendsFaraway () {
		Vector3[] points = new Vector3[] {new Vector3(0, 0), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		createCastle(castlePoints[0], 1, 1);
		
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");
		test(c.hp, oldHp, "Chessman shouldn't be healed");
	}

	/// <summary>
	/// The castle is still created, but its style is switched to None. The expected 1 + 1 = 2 shows
	/// that the without-castle amount is the one applied.
	/// </summary>
	IEnumerator testWithoutCastleAndFriendsAround () {
		Vector3[] points = new Vector3[] {new Vector3(1, 2), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		createCastle(castlePoints[0], 1, 1);
		GamePlayCastle castle = null;
		// tryGetCastle reports whether a castle exists at the point. If none is found, the style
		// is left as createCastle made it and the case still runs.
		if (gm.bf.castleController.tryGetCastle(castlePoints[0], out castle)) {
			castle.setStyle(GamePlayCastle.Style.None);
		}
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");
		test(c.hp, oldHp + amountWithoutCastle, "Chessman should be healed");
	}

	/// <summary>
	/// An enemy patient stands next to a castle with no style, and neither amount may reach it.
	/// </summary>
	IEnumerator testWithoutCastleAndEnemiesAround () {
		Vector3[] points = new Vector3[] {new Vector3(1, 2), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		createCastle(castlePoints[0], 1, 1);
		GamePlayCastle castle = null;
		if (gm.bf.castleController.tryGetCastle(castlePoints[0], out castle)) {
			castle.setStyle(GamePlayCastle.Style.None);
		}
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");
		test(c.hp, oldHp, "Chessman shouldn't be healed");
	}

	/// <summary>
	/// A distant ally with a castle that has no style, so the case expects no heal from the
	/// without-castle branch either.
	/// </summary>
	IEnumerator testWithoutCastleAndFriendsFaraway () {
		Vector3[] points = new Vector3[] {new Vector3(0, 0), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		createCastle(castlePoints[0], 1, 1);
		GamePlayCastle castle = null;
		if (gm.bf.castleController.tryGetCastle(castlePoints[0], out castle)) {
			castle.setStyle(GamePlayCastle.Style.None);
		}
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");
		test(c.hp, oldHp, "Chessman shouldn't be healed");
	}

	/// <summary>
	/// This repeats the first case, where the patient would reach 4. A dispel is cast on the
	/// healer's tile before play advances, so unchanged hp means the tent no longer acts.
	/// </summary>
	IEnumerator testWhenDispelled () {
		Vector3[] points = new Vector3[] {new Vector3(1, 2), new Vector3(2, 2)};
		Vector3[] castlePoints = new Vector3[] {new Vector3(2, 2)};
		float amountWithCastle = 3;
		float amountWithoutCastle = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 1, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = healingTentChessmanData(2, 4, 4, amountWithCastle, amountWithoutCastle).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> chessmanToHandList = new List<ChessmanData>();
		chessmanToHandList.Add(dispelLeaderData());
		// Puts the dispel leader into the hero hand, so the leader skill used below has something
		// to cast.
		resetHeroHand(null, chessmanToHandList);
		
		createCastle(castlePoints[0], 1, 1);
		
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		// This targets points[1], the tent holder, and is yielded so the skill resolves before
		// pass runs.
		yield return useLeaderSkillOn(0, points[1], 0);
		
		yield return pass("heroIdle");
		
		test(c.hp, oldHp, "Chessman shouldn't be healed when HealingTent is dispelled");
	}

	/// <summary>
	/// A plain unit with no components, so the patient adds no effects of its own. originalPower is
	/// given the same value as power.
	/// </summary>
	ChessmanData defaultData (float power, float hp, float maxHp) {
	    ChessmanData c = new ChessmanData();
	    c.id = "0";
	    c.type = Chessman.ChessmanType.Unit;
	    c.atlas = "chessman atlas 0";
	    c.sprite = "chessman 0";
	    c.power = c.originalPower = power;
	    c.hp = hp;
	    c.maxHp = maxHp;
	    return c;
	}
	
	/// <summary>
	/// Uses the same base stats plus one BattleStart component named HealingTent. Both amounts are
	/// written into the param dictionary with float ToString, so 3 becomes "3".
	/// </summary>
	ChessmanData healingTentChessmanData (float power, float hp, float maxHp, float amountWithCastle, float amountWithoutCastle) {
	    ChessmanData c = new ChessmanData();
	    c.id = "0";
	    c.type = Chessman.ChessmanType.Unit;
	    c.atlas = "chessman atlas 0";
	    c.sprite = "chessman 0";
	    c.power = c.originalPower = power;
	    c.hp = hp;
	    c.maxHp = maxHp;
	    c.components = new ChessmanComponentData[1];
	    c.components[0] = new ChessmanComponentData();
	    c.components[0].type = ChessmanComponent.Type.BattleStart;
	    c.components[0].name = "HealingTent";
		c.components[0].param = new Dictionary<string,string>();
		c.components[0].param["amountWithCastle"] = amountWithCastle.ToString();
		c.components[0].param["amountWithoutCastle"] = amountWithoutCastle.ToString();
		return c;
	}

	/// <summary>
	/// A leader definition with 99 sp and maxSp and one ChessmanAction named ActionOnPoint. Its
	/// param names the ImpDispel action and nests a JSON string that sets actionSP to 1, well under
	/// the 99 available.
	/// </summary>
	ChessmanData dispelLeaderData () {
		ChessmanData c = new ChessmanData();
		c.type = Chessman.ChessmanType.Leader;
		c.atlas = "chessman atlas 0";
		c.sprite = "head hero mage";
		c.type = Chessman.ChessmanType.Leader;
		c.sp = c.maxSp = 99;
		c.components = new ChessmanComponentData[1];
		c.components[0] = new ChessmanComponentData();
		c.components[0].type = ChessmanComponent.Type.ChessmanAction;
		c.components[0].name = "ActionOnPoint";
		c.components[0].param = new Dictionary<string,string>();
		c.components[0].param["name"] = "ImpDispel";
		c.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		
		return c;
	}
}
