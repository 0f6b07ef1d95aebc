/*
 * Checks the Elite condition on a single chessman in two scenarios that startTest runs in order,
 * each in its own group after waiting for heroIdle. The first builds a hero unit with no
 * conditions, adds Elite at runtime, and reads isElite before and after. The second places a
 * Dungeon unit whose start data already carries Elite and gives the hero hand a leader whose
 * ActionOnPoint runs ImpDispel on that unit. It then expects the condition list to keep its single
 * entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TestCase = GamePlayTestScript.TestCase;

public class TestElite : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
        // Wait for heroIdle to intialize testcase
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test if is elite");
        yield return StartCoroutine(testIfIsElite());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();
	}

    /// <summary>
    /// One second waits of real time, rather than a state change, separate setup, the first isElite
    /// check, and the addCondition from the second check.
    /// </summary>
    IEnumerator testIfIsElite()
    {
        Vector3[] points = new Vector3[] {
			new Vector3(2, 2)
		};
		
		// The hero unit has power 2, 4 hp and only the MoveToBattlefield action from defaultData,
		// so it starts with no conditions and isElite is expected false.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // high power unit
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

        Chessman c = gm.bf.unitController.getChessman(points[0]);

        yield return new WaitForSeconds(1);
        test(c.cm.isElite(), false, "Chessman shouldn't be an elite");

        c.cm.addCondition(eliteData());
        yield return new WaitForSeconds(1);
        test(c.cm.isElite(), true, "Chessman should be an elite");
    }

    IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[] {
			new Vector3(2, 2)
		};
		
		// Elite is the target's only condition, so a count of 1 after the dispel means nothing was
		// removed.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = eliteChessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(dispelLeaderData());
        // resetHeroHand gets null as its first argument and the leader list as its second. The 0
        // passed to useLeaderSkillOn matches the single leader added here.
        resetHeroHand(null, hand);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        test(c.cm.getConditions().Count, 1, "Elite shouldn't be dispelled");
        test(c.cm.isElite(), true, "Chessman should be an elite");
    }

    /// <summary>
    /// Base unit: id "0", Unit type, power copied into originalPower, and a ChessmanAction
    /// MoveToBattlefield component but no conditions.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp) {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.type = Chessman.ChessmanType.Unit;
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = "chessman 0";
        chessmanData.power = chessmanData.originalPower = power;
        chessmanData.hp = hp;
        chessmanData.maxHp = maxHp;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "MoveToBattlefield";
        return chessmanData;
    }

    /// <summary>
    /// Repeats defaultData field by field and adds the Elite condition, so the two must be changed
    /// together if the base unit changes.
    /// </summary>
    ChessmanData eliteChessmanData(float power, float hp, float maxHp) {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.type = Chessman.ChessmanType.Unit;
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = "chessman 0";
        chessmanData.power = chessmanData.originalPower = power;
        chessmanData.hp = hp;
        chessmanData.maxHp = maxHp;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "MoveToBattlefield";
        chessmanData.conditions = new ConditionData[1];
        chessmanData.conditions[0] = new ConditionData();
        chessmanData.conditions[0].name = "Elite";
        return chessmanData;
    }

    /// <summary>
    /// A leader card with sp and maxSp both at 99 against an actionSP of 1, so sp does not limit
    /// the single use. The action is chosen by param["name"], and its own settings are nested as a
    /// JSON string in param["param"].
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.type = Chessman.ChessmanType.Leader;
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = "head hero mage";
        chessmanData.type = Chessman.ChessmanType.Leader;        
        chessmanData.sp = chessmanData.maxSp = 99;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "ActionOnPoint";
        chessmanData.components[0].param = new Dictionary<string, string>();
        chessmanData.components[0].param["name"] = "ImpDispel";
        chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return chessmanData;
    }
	
	/// <summary>
	/// A bare Elite condition, added at runtime by testIfIsElite.
	/// </summary>
	ConditionData eliteData(){
		ConditionData data = new ConditionData();
		data.name = "Elite";
		return data;
	}
}
