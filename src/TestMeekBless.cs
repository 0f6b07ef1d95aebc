/*
 * Tests MeekBless, a DidEnterBattlefield component whose additionPower is expected to raise the
 * power of friendly units that enter after it. Each case places a MeekBless unit, plays a card,
 * and compares the new unit's power with its originalPower. A 0-power ally must gain power, while
 * a 2-power ally, an enemy, the MeekBless unit itself and a mascot must not. A final case with two
 * MeekBless units expects the bonus to stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestMeekBless : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testTargetPower());
        yield return StartCoroutine(testTargetCamp());
        yield return StartCoroutine(testSelf());
        yield return StartCoroutine(testMascot());
        endTestCaseGroup();

        startTestCaseGroup("Test double MeekBless");
        yield return StartCoroutine(testDoubleMeekBless());
        endTestCaseGroup();
    }

    IEnumerator testTargetPower() {
        var points = new Vector3[] { Vector3.zero, new Vector3(2, 2), new Vector3(3, 2) };
        // Only points[0] gets a starting unit; the other points are targets for cards played from
        // hand.
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = meekBlessChessmanData(0, 1).toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        // The two cards differ in power, 0 versus 2, which is the property this case tests; the
        // second card also has hp and maxHp of 0.
        hand.Add(defaultData(0, 1, 1));
        hand.Add(defaultData(2, 0, 0));
        resetHeroHand(hand);
        yield return heroDrawFullHand();
        // Hand index 0 is the 0-power card, played to (2,2); index 1 is the 2-power card, played
        // to (3,2).
        yield return playHandChessmanOn(0, points[1], 0);
        var c = gm.bf.unitController.getChessman(points[1]);
        // Only an increase is checked here, not the exact amount, which the double case pins down.
        test(c.power > c.originalPower, true, "MeekBless should apply to C1");
        yield return playHandChessmanOn(1, points[2], 0);
        c = gm.bf.unitController.getChessman(points[2]);
        test(c.power, c.originalPower, "MeekBless should not apply to C1");
    }
    IEnumerator testTargetCamp() {
        var points = new Vector3[] { Vector3.zero, new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = meekBlessChessmanData(0, 1).toJson();
        resetBattlefield(startData);
        var dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(defaultData(0, 1, 1));
        // The 0-power card goes into the dungeon hand instead, so the unit entering at (2,2) is on
        // the opposite camp from the MeekBless unit.
        resetDungeonHand(dungeonHand, null);
        yield return pass("heroIdle");
        yield return playDungeonHandOn(0, points[1], 0);
        var c = gm.bf.unitController.getChessman(points[1]);
        test(c.power, c.originalPower, "MeekBless should not apply to enemies");
    }
    IEnumerator testSelf() {
        var points = new Vector3[] { new Vector3(2, 2) };
        // resetBattlefield is called with no start data, and the MeekBless unit itself is the card
        // played.
        resetBattlefield();
        var hand = new List<ChessmanData>();
        hand.Add(meekBlessChessmanData(0, 1));
        resetHeroHand(hand);
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[0], 0);
        var c = gm.bf.unitController.getChessman(points[0]);
        test(c.power, c.originalPower, "Should not apply to it self");
    }
    IEnumerator testMascot() {
        var points = new Vector3[] { Vector3.zero, new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = meekBlessChessmanData(0, 1).toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        // The mascot card has power 0, the same as the ally that gains power in testTargetPower,
        // so power alone does not explain a missing bonus.
        hand.Add(mascotChessmanData(0));
        resetHeroHand(hand);
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[1], 0);
        var c = gm.bf.unitController.getChessman(points[1]);
        test(c.power, c.originalPower, "MeekBless should not apply to Mascot");
    }
    IEnumerator testDoubleMeekBless() {
        var extraPower = 1.0f;
        // The two MeekBless units start at (0,0) and (0,1); the card enters at (4,4), away from
        // both.
        var points = new Vector3[] { Vector3.zero, new Vector3(0, 1), new Vector3(4, 4) };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = meekBlessChessmanData(0, extraPower).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = meekBlessChessmanData(0, extraPower).toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData(1, 1, 1));
        resetHeroHand(hand);
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[2], 0);
        var c = gm.bf.unitController.getChessman(points[2]);
        // With originalPower 1 and additionPower 1 from each of two units, the expected power is 1
        // + 1 * 2 = 3.
        test(c.power, c.originalPower + extraPower * 2, "MeekBless should for two times");
    }

    /// <summary>
    /// Plain unit that only moves to the battlefield; power, hp and maxHp come from the caller so
    /// each case can vary them.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = power;
        ret.hp = hp;
        ret.maxHp = maxHp;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        return ret;
    }
    ChessmanData meekBlessChessmanData(float power, float additionPower) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = power;
        ret.hp = ret.maxHp = 4;
        ret.components = new ChessmanComponentData[2];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        ret.components[1] = new ChessmanComponentData();
        ret.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        ret.components[1].name = "MeekBless";
        ret.components[1].param = new Dictionary<string, string>();
        // additionPower is written as a string, so 1.0f is stored as "1".
        ret.components[1].param["additionPower"] = additionPower.ToString();
        return ret;
    }
    /// <summary>
    /// Apart from the Mascot condition and its fixed 99 hp, it matches defaultData.
    /// </summary>
    ChessmanData mascotChessmanData(float power) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = power;
        ret.hp = ret.maxHp = 99;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        ret.conditions = new ConditionData[1];
        ret.conditions[0] = new ConditionData();
        ret.conditions[0].name = "Mascot";
        return ret;
    }
}
