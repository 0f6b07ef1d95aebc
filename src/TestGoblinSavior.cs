/*
 * Checks the GoblinSavior effect on the battlefield. Each case puts one hero chessman built with
 * that component at (0,0,0), then plays two plain units with chosen tags to (2,2,0) and (4,4,0)
 * and compares their power with originalPower. Units without tag_goblin, or on the dungeon side,
 * should keep their power. Hero units tagged tag_goblin should gain power, and the first should
 * also carry one IModifyBattleOrder condition. All three cases run in one case group after the
 * hero reaches heroIdle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestGoblinSavior : GamePlayTestScript {

    public override IEnumerator startTest() {

        // Waits for heroIdle so the hero can play hand chessmen.
        yield return waitForState(DCState.heroIdle.ToString());

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testNoTags());
        yield return StartCoroutine(testTags());
        yield return StartCoroutine(testEnemiesWithTags());
        endTestCaseGroup();
    }

    private IEnumerator testNoTags() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0, 0),
            new Vector3(2, 2, 0),
            new Vector3(4, 4, 0),
        };

        var start = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
        };
        // The customize JSON replaces the loader data for id "0", so the placed unit is the goblin
        // savior built below.
        start[0].customize = goblinSaviorData().toJson();

        resetBattlefield(start);

        // A null tag array and one with only tag_puppet cover two ways a unit can lack tag_goblin.
        string[] tags0 = null;
        string[] tags1 = new string[] { "tag_puppet" };
        var hand = new List<ChessmanData>{defaultData(tags0), defaultData(tags1)};
        resetHeroHand(hand);

        // The hand is drawn and activated before playing. The checks below assume hand slots 0 and
        // 1 hold the two units in list order.
        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[1]);
        yield return playHandChessmanOn(1, points[2]);

        Chessman unit1 = gm.bf.unitController.getChessman(points[1]);
        Chessman unit2 = gm.bf.unitController.getChessman(points[2]);
        // Both power values are floats, so test<float> compares them. Both start at 0, as set in
        // defaultData.
        test(unit1.power, unit1.originalPower, "Should not apply to chesspieces who don't have tags");
        test(unit2.power, unit2.originalPower, "Should not apply to chesspieces who don't contain the right tag");
    }

    private IEnumerator testTags() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0, 0),
            new Vector3(2, 2, 0),
            new Vector3(4, 4, 0),
        };

        var start = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
        };
        start[0].customize = goblinSaviorData().toJson();

        resetBattlefield(start);

        string[] tags0 = new string[] { "tag_goblin" };
        string[] tags1 = new string[] { "tag_goblin", "tag_puppet" };

        var hand = new List<ChessmanData>{defaultData(tags0), defaultData(tags1)};
        resetHeroHand(hand);

        yield return heroDrawFullHand();
        yield return playHandChessmanOn(0, points[1]);
        yield return playHandChessmanOn(1, points[2]);

        Chessman unit1 = gm.bf.unitController.getChessman(points[1]);
        Chessman unit2 = gm.bf.unitController.getChessman(points[2]);

        // Compared as booleans, since the exact gain is left to GoblinSavior. With both values at
        // 0 in defaultData, any raise passes.
        test(unit1.power > unit1.originalPower, true, "Should apply to chesspieces who have the right tag");
        test(unit2.power > unit2.originalPower, true, "Should apply to chesspieces who have the right tag");

        // Only unit1 is checked for the first-attack condition, and exactly one IModifyBattleOrder
        // condition must be present.
        test(unit1.cm.getConditions<IModifyBattleOrder>().Count, 1, "Should apply first attack to targets");
    }

    private IEnumerator testEnemiesWithTags() {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0, 0),
            new Vector3(2, 2, 0),
            new Vector3(4, 4, 0),
        };

        var start = new DungeonChessmanStartData[] {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero)
        };
        start[0].customize = goblinSaviorData().toJson();

        resetBattlefield(start);

        string[] tags0 = new string[] { "tag_puppet" };
        string[] tags1 = new string[] { "tag_goblin", "tag_puppet" };

        var hand = new List<ChessmanData>{defaultData(tags0), defaultData(tags1)};
        // Same tag mix as before, but in the dungeon hand and with no leaders, so any change would
        // have to come from an enemy goblin savior.
        resetDungeonHand(hand, null);

        // Ends the hero turn and waits until heroIdle is reported again before the dungeon
        // chessmen are played.
        yield return pass(DCState.heroIdle.ToString());

        yield return playDungeonHandOn(0, points[1]);
        yield return playDungeonHandOn(1, points[2]);

        Chessman unit1 = gm.bf.unitController.getChessman(points[1]);
        Chessman unit2 = gm.bf.unitController.getChessman(points[2]);
        test(unit1.power, unit1.originalPower, "Should not apply to enemies");
        test(unit2.power, unit2.originalPower, "Should not apply to enemies");
    }

    /// <summary>
    /// Builds a plain unit with power 0 and 1 HP. Its only component is the MoveToBattlefield
    /// action, which is action index 0 used by the play helpers.
    /// </summary>
    private ChessmanData defaultData(string[] tags) {
        var result = new ChessmanData();
        result.id = "0";
        result.type = Chessman.ChessmanType.Unit;
        result.atlas = "chessman atlas 0";
        result.sprite = "chessman 0";
        result.power = result.originalPower = 0f;
        result.hp = result.maxHp = 1f;
        result.tag = tags;
        result.components = new ChessmanComponentData[1];
        result.components[0] = new ChessmanComponentData();
        result.components[0].type = ChessmanComponent.Type.ChessmanAction;
        result.components[0].name = "MoveToBattlefield";
        return result;
    }

    /// <summary>
    /// Uses the same base stats with no tags, plus a GoblinSavior component that runs on entering
    /// the battlefield. Its additionPower parameter is passed as the string "1".
    /// </summary>
    private ChessmanData goblinSaviorData() {
        var result = new ChessmanData();
        result.id = "0";
        result.type = Chessman.ChessmanType.Unit;
        result.atlas = "chessman atlas 0";
        result.sprite = "chessman 0";
        result.power = result.originalPower = 0f;
        result.hp = result.maxHp = 1f;
        result.components = new ChessmanComponentData[2];
        result.components[0] = new ChessmanComponentData();
        result.components[0].type = ChessmanComponent.Type.ChessmanAction;
        result.components[0].name = "MoveToBattlefield";

        result.components[1] = new ChessmanComponentData();
        result.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        result.components[1].name = "GoblinSavior";
        result.components[1].param = new Dictionary<string, string>();
        result.components[1].param["additionPower"] = "1";

        return result;
    }
}
