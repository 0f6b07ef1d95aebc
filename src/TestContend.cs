/*
 * Tests the "Contend" play condition: each test places two units on the field, puts a Contend card
 * in one hand, and asks checkActionConditions whether it can be played. With two Dungeon units on
 * the board, the hero may play amount 2 but not amount 3, and a refused card must give a non-empty
 * reason. The Dungeon side is expected to play amount 3 regardless. testMascot expects Mascot
 * units to be left out of the count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestContend : GamePlayTestScript {

    public TestContend() {

	}

	public override IEnumerator startTest () {
		yield return waitForState("heroIdle");
        startTestCaseGroup("Base Test");
        yield return StartCoroutine(testCanPlay());
        yield return StartCoroutine(testCannotPlay());
        yield return StartCoroutine(testDungeon());
        endTestCaseGroup();
	}
    
    /// <summary>
    /// Two Dungeon units meet an amount of 2, so the hero's card is expected to be playable. The
    /// check reads gm.hero.hand[0] after heroDrawFullHand returns.
    /// </summary>
    private IEnumerator testCanPlay() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(contendData(2));
        resetHeroHand(handData);
        yield return heroDrawFullHand();
        test(gm.hero.hand[0].cm.checkActionConditions(), true, "Should be able to play");
        yield return null;
    }

    /// <summary>
    /// Amount 3 against the same two Dungeon units must fail, and getCannotDoActionDesc must then
    /// return some text explaining why.
    /// </summary>
    private IEnumerator testCannotPlay() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(contendData(3));
        resetHeroHand(handData);
        yield return heroDrawFullHand();
        test(gm.hero.hand[0].cm.checkActionConditions(), false, "Should be able to play");
        string desc = gm.hero.hand[0].cm.getCannotDoActionDesc();
        test(string.IsNullOrEmpty(desc), false, "Should show cannot play description");
        yield return null;
    }

    /// <summary>
    /// Sides are swapped: Hero units fill the board and the Contend card sits in the Dungeon hand.
    /// It is expected to pass even at amount 3. The check runs after pass("heroIdle") rather than
    /// after a hero draw.
    /// </summary>
    private IEnumerator testDungeon() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(contendData(3));
        resetDungeonHand(handData);
        yield return pass("heroIdle");
        test(gm.dungeon.hand[0].cm.checkActionConditions(), true, "Dungeon can always play");
        yield return null;
    }

    /// <summary>
    /// Same count as testCanPlay, but both Dungeon units carry Mascot and the card is expected to
    /// be refused. A Mascot unit therefore must not add to the Contend count.
    /// </summary>
    private IEnumerator testMascot() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add(contendData(2));
        resetHeroHand(handData);
        yield return heroDrawFullHand();
        test(gm.hero.hand[0].cm.checkActionConditions(), false, "Cannot play since mascot units are not counted in");
        yield return null;
    }

    /// <summary>
    /// Base unit used on both sides: power 0 and 1 HP, with a MoveToBattlefield action and an
    /// AttackNearOne combat component.
    /// </summary>
    private ChessmanData defaultData() {
        ChessmanData r = new ChessmanData();
        r.id = "0";
        r.type = Chessman.ChessmanType.Unit;
        r.atlas = "chessman atlas 0";
        r.sprite = "chessman 0";
        r.power = r.originalPower = 0;
        r.hp = r.maxHp = 1;
        r.components = new ChessmanComponentData[2];
        r.components[0] = new ChessmanComponentData();
        r.components[0].type = ChessmanComponent.Type.ChessmanAction;
        r.components[0].name = "MoveToBattlefield";
        r.components[1] = new ChessmanComponentData();
        r.components[1].type = ChessmanComponent.Type.UnitCombat;
        r.components[1].name = "AttackNearOne";
        return r;
    }

    /// <summary>
    /// Copies defaultData and adds one Contend condition whose amount is stored as text, so 3
    /// becomes "3". Dictionary.Add throws on a repeated key, but the dictionary is brand new here.
    /// </summary>
    private ChessmanData contendData(int amount) {
        ChessmanData r = defaultData();
        r.conditions = new ConditionData[1];
        r.conditions[0] = new ConditionData();
        r.conditions[0].name = "Contend";
        r.conditions[0].param = new Dictionary<string, string>();
        r.conditions[0].param.Add("amount", amount.ToString());
        return r;
    }

    /// <summary>
    /// defaultData with a single Mascot condition that carries no params.
    /// </summary>
    private ChessmanData mascotData() {
        ChessmanData r = defaultData();
        r.conditions = new ConditionData[1];
        r.conditions[0] = new ConditionData();
        r.conditions[0].name = "Mascot";
        return r;
    }

}
