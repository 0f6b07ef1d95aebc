/*
 * Tests the "Consecration" DidEnterBattlefield component by building battlefields and hands from
 * hand-made ChessmanData, playing one unit, and reading hp and maxHp at known points. startTest
 * waits for "heroIdle" once and then runs five groups in sequence. Each test resets the
 * battlefield and hand itself, so no test depends on the board another one left behind. The
 * assertions expect that when a unit enters, a Consecration holder of the same camp takes its
 * damage value and the newcomer gains 3 max HP, while a holder of the other camp is untouched.
 * Dispel and a holder on 1 HP are checked as cases where no bonus should remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestConsecration : GamePlayTestScript {

    public TestConsecration() {
		
	}

	public override IEnumerator startTest () {
		yield return waitForState("heroIdle");
		startTestCaseGroup("Test consecration with friends entering");
		yield return StartCoroutine(testConsecrationWithFriendsEntering());
		endTestCaseGroup();
        startTestCaseGroup("Test consecration with enemies entering");
        yield return StartCoroutine(testConsecrationWithEnemiesEntering());
        endTestCaseGroup();
        startTestCaseGroup("Test consecration with self entering");
        yield return StartCoroutine(testConsecrationWithSelfEntering());
        endTestCaseGroup();
        startTestCaseGroup("Test consecration when dispelled");
        yield return StartCoroutine(testConsecrationWhenDispelled1());
        yield return StartCoroutine(testConsecrationWhenDispelled2());
        endTestCaseGroup();
        startTestCaseGroup("Test consecration when hit to die");
        yield return StartCoroutine(testConsecrationWhenHitToDie());
        endTestCaseGroup();
	}

	/// <summary>
	/// Board: a Dungeon holder at (0,0) and a Hero holder at (0,1), both with 4 HP and damage 1;
	/// the Hero plays a plain unit at (1,0). Expected: (0,1) drops from 4 to 3, (0,0) stays at 4,
	/// and the newcomer's maxHp goes from 4 to 7, so only the same-camp holder reacts.
	/// </summary>
	private IEnumerator testConsecrationWithFriendsEntering() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
			new Vector3(1, 0)
		};
		float originalHp = 4;
		float damage = 1;
		float additionMaxHp = 3;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(0, 4, originalHp, damage, true).toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(chessmanData(0, 4, originalHp, 0, false));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		Chessman c3 = gm.bf.unitController.getChessman(points[2]);
		test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage when Chessman 3 enters");
		test(c2.hp, c2.maxHp - damage, "Chessman 2 should take damage when Chessman 3 enters");
		test(c3.maxHp, originalHp + additionMaxHp, "Chessman 3 should be added HP");
	}

    /// <summary>
    /// Mirror of the friends case with the Dungeon side playing. The Dungeon holder at (0,0) now
    /// drops to 3, the Hero holder at (0,1) stays full, and the newcomer still reaches 7 max HP.
    /// </summary>
    private IEnumerator testConsecrationWithEnemiesEntering() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(0, 1),
            new Vector3(1, 0)
        };
        float originalHp = 4;
        float damage = 1;
        float additionMaxHp = 3;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData(0, 4, originalHp, damage, true).toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(chessmanData(0, 4, originalHp, 0, false));
		resetDungeonHand(handData);
        yield return pass("heroIdle");
        yield return playDungeonHandOn(0, points[2]);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        Chessman c3 = gm.bf.unitController.getChessman(points[2]);
        test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage when chessman 3 enters");
        test(c2.hp, c2.maxHp, "Chessman 2 shouldn't take damage when chessman 3 enters");
        test(c3.maxHp, originalHp + additionMaxHp, "Chessman 3 should be added HP");
    }

    /// <summary>
    /// The field is emptied and the played unit carries Consecration itself. With no other holder
    /// present, its hp and maxHp must both stay at 4, so the component must not apply to its own
    /// entry.
    /// </summary>
    private IEnumerator testConsecrationWithSelfEntering() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
        };
        float originalHp = 4;
        float damage = 1;
        resetBattlefield();
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(chessmanData(0, 4, originalHp, damage, true));
        resetHeroHand(handData);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[0]);
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        test(c.hp, originalHp, "Shouldn't take damage");
        test(c.maxHp, originalHp, "Shouldn't be added HP");
    }

    /// <summary>
    /// The dispel leader skill hits the holder at (0,0) before the plain unit is played at (0,1).
    /// The assertions therefore expect no damage to the holder and a maxHp of 4 on the newcomer.
    /// </summary>
    private IEnumerator testConsecrationWhenDispelled1() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(0, 1),
        };
        float originalHp = 4;
        float damage = 1;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(chessmanData(0, 4, originalHp, 0, false));
        List<ChessmanData> leaderData = new List<ChessmanData>();
        leaderData.Add(dispelLeaderData());
        resetHeroHand(handData, leaderData);
        // Order matters here: dispelling after the play is the other case, covered by
        // testConsecrationWhenDispelled2.
        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1]);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage when dispelled");
        test(c2.maxHp, originalHp, "Chessman 2 shouldn't be added HP");
    }

    /// <summary>
    /// Here the unit is played first, so the holder already takes 1 damage. Dispelling the newcomer
    /// afterwards must bring its maxHp from 7 back to 4, while the holder's loss stays.
    /// </summary>
    private IEnumerator testConsecrationWhenDispelled2() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(0, 1),
        };
        float originalHp = 4;
        float damage = 1;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(0, 4, originalHp, damage, true).toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(chessmanData(0, 4, originalHp, 0, false));
        List<ChessmanData> leaderData = new List<ChessmanData>();
        leaderData.Add(dispelLeaderData());
        resetHeroHand(handData, leaderData);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1]);
        yield return useLeaderSkillOn(0, points[1]);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        test(c1.hp, c1.maxHp - damage, "Chessman 1 should take damage when chessman 2 enters");
        test(c2.maxHp, originalHp, "Chessman 2's HP should return to original");
    }

    /// <summary>
    /// The holder is built with hp 1, maxHp 1 and damage 1, so its own 1-point reaction would leave
    /// it at 0. The entering unit uses DanceFlame instead of a plain body, and the test expects its
    /// maxHp to stay at 4.
    /// </summary>
    private IEnumerator testConsecrationWhenHitToDie() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
            new Vector3(0, 1),
        };
        float originalHp = 4;
        float damage = 1;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(0, 1, 1, damage, true).toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(danceFlameChessmanData(0, 4, originalHp));
        resetHeroHand(handData);
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[1]);
        Chessman c = gm.bf.unitController.getChessman(points[1]);
        test(c.maxHp, originalHp, "Shouldn't be added HP");
    }

	/// <summary>
	/// Builds a Unit whose power and originalPower share one value. hp and maxHp are set
	/// separately, though every call in this script passes equal values. With withConsecration, a
	/// DidEnterBattlefield "Consecration" component is added: its damage comes from the argument,
	/// while additionMaxHp is fixed at "3", the number each test's additionMaxHp of 3 must match.
	/// </summary>
	private ChessmanData chessmanData(float power, float hp, float maxHp, float damage, bool withConsecration) {
		ChessmanData r = new ChessmanData();
		r.id = "0";
		r.type = Chessman.ChessmanType.Unit;
		r.atlas = "chessman atlas 0";
		r.sprite = "chessman 0";
		r.power = r.originalPower = power;
		r.hp = hp;
		r.maxHp = maxHp;
		List<ChessmanComponentData> components = new List<ChessmanComponentData>();
		components.Add(new ChessmanComponentData());
		components[components.Count - 1] = new ChessmanComponentData();
		components[components.Count - 1].type = ChessmanComponent.Type.ChessmanAction;
		components[components.Count - 1].name = "MoveToBattlefield";
		if (withConsecration) {
			components.Add(new ChessmanComponentData());
			components[components.Count - 1] = new ChessmanComponentData();
			components[components.Count - 1].type = ChessmanComponent.Type.DidEnterBattlefield;
			components[components.Count - 1].name = "Consecration";
			components[components.Count - 1].param = new Dictionary<string, string>();
			// The damage is stored as text, so a float of 1 becomes "1".
			components[components.Count - 1].param["damage"] = damage.ToString();
			components[components.Count - 1].param["additionMaxHp"] = "3";
		}
		// MoveToBattlefield is always added first, so this check always holds and components is
		// never left null.
		if (components.Count > 0) {
			r.components = components.ToArray();
		}
		return r;
	}

    /// <summary>
    /// Same Unit shape as chessmanData without Consecration, but with a DidEnterBattlefield
    /// "DanceFlame" component that takes no params. power, hp and maxHp come straight from the
    /// arguments.
    /// </summary>
    private ChessmanData danceFlameChessmanData(float power, float hp, float maxHp) {
        ChessmanData r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = power;
        r.hp = hp;
        r.maxHp = maxHp;
        r.components = new ChessmanComponentData[2];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        r.components[1] = new ChessmanComponentData();
        r.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        r.components[1].name = "DanceFlame";
        return r;
    }

    /// <summary>
    /// Leader entry handed to resetHeroHand as the leader list: sp and maxSp are both 99. Its
    /// single ActionOnPoint component names "ImpDispel" as the action, and that action's own
    /// settings are passed as a JSON string under "param".
    /// </summary>
    private ChessmanData dispelLeaderData() {
        ChessmanData r = new ChessmanData();
        r.type = Chessman.ChessmanType.Leader;
        r.atlas = "chessman atlas 0";
        r.sprite = "head hero mage";
        r.type = Chessman.ChessmanType.Leader;
        r.sp = r.maxSp = 99;
        r.components = new ChessmanComponentData[1];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "ActionOnPoint";
        r.components[0].param = new Dictionary<string, string>();
        r.components[0].param["name"] = "ImpDispel";
        r.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return r;
    }
}
