/*
 * Tests the BuildCastles component, which runs when a chessman enters the battlefield. Each case
 * resets the board, fills the hero hand with one castle-building unit plus a leader, and fills the
 * dungeon hand with one plain unit. It then plays cards and checks castle existence, castle style,
 * or camp hp. The camp-hp checks verify castle keep scores indirectly: each expects maxCampHp
 * minus a keep score minus 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestBuildCastles : GamePlayTestScript {
    /// <summary>
    /// Runs three cases in order inside one group: an empty cell, a castle whose style is None, and
    /// a cell that already has a styled castle.
    /// </summary>
    public override System.Collections.IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testNoCastle());
        yield return StartCoroutine(testNoneStyleCastle());
        yield return StartCoroutine(testSummonOnACastle());
        endTestCaseGroup();
    }

    private System.Collections.IEnumerator testNoCastle() {
        float heroKeepScore = 10.0f;
        float dungeonKeepScore = 10.0f;
        resetBattlefield();
        Vector3 point = new Vector3(2, 2);
        // The hero plays a BuildCastles unit with power 1.0 and keep scores of 10 for each camp.
        // The leader supplies a point skill that is used later.
        resetHeroHand(new List<ChessmanData> { buildCastlesData(1.0f, heroKeepScore, dungeonKeepScore) },
                   new List<ChessmanData> { leaderData() });
        resetDungeonHand(new List<ChessmanData> { defaultData(1.0f, 1.0f) }, null);

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, point);
        GamePlayCastle castle = null;
        test(gm.bf.castleController.tryGetCastle(point, out castle), true, "Should create a castle");
        yield return pass("heroIdle");
        // Expects the dungeon to lose the hero keep score plus 1. With heroKeepScore 10 and an
        // example maxCampHp of 30, the expected camp hp is 30 - 10 - 1 = 19.
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - heroKeepScore - 1, "Chessman should take the castle and have keep score");

        // Aims the leader's ImpFireball at the castle point before the dungeon unit is played onto
        // the same cell. The hero camp's drop is then checked against dungeonKeepScore 10 plus 1.
        yield return useLeaderSkillOn(0, point);
        yield return playDungeonHandOn(0, point);
        yield return pass("heroIdle");
        test(gm.hero.campHp, gm.hero.maxCampHp - dungeonKeepScore - 1, "Enemy can take the castle, too");        
    }

    private System.Collections.IEnumerator testNoneStyleCastle() {
        float heroKeepScore = 10.0f;
        float dungeonKeepScore = 10.0f;
        Vector3 point = new Vector3(2, 2);
        GamePlayCastle castle = null;
        resetBattlefield();
        // Places a castle with keep scores of -1 and forces its style to None, so that the
        // BuildCastles unit finds an existing castle that has no style.
        createCastle(point, -1, -1);
        gm.bf.castleController.tryGetCastle(point, out castle);
        castle.setStyle(GamePlayCastle.Style.None);
        resetHeroHand(new List<ChessmanData> { buildCastlesData(1.0f, heroKeepScore, dungeonKeepScore) },
                   new List<ChessmanData> { leaderData() });
        resetDungeonHand(new List<ChessmanData> { defaultData(1.0f, 1.0f) }, null);

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, point);
        test(gm.bf.castleController.tryGetCastle(point, out castle), true, "Should create a castle");
        // Expects the castle to have a style after the play. The camp-hp check below expects keep
        // score 10, not the -1 the castle was created with.
        test(castle.getStyle() != GamePlayCastle.Style.None, true, "Castle style should not be None");
        yield return pass("heroIdle");
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - heroKeepScore - 1, "Chessman should take the castle and have keep score");

        yield return useLeaderSkillOn(0, point);
        yield return playDungeonHandOn(0, point);
        yield return pass("heroIdle");
        test(gm.hero.campHp, gm.hero.maxCampHp - dungeonKeepScore - 1, "Enemy can take the castle, too");        
    }

    private System.Collections.IEnumerator testSummonOnACastle() {
        float oldKeepScore = 1.0f;
        float heroKeepScore = 10.0f;
        float dungeonKeepScore = 10.0f;
        Vector3 point = new Vector3(2, 2);
        GamePlayCastle castle = null;
        resetBattlefield();
        // The castle starts with keep score 1 and style Castle1.
        createCastle(point, oldKeepScore, oldKeepScore);
        gm.bf.castleController.tryGetCastle(point, out castle);
        castle.setStyle(GamePlayCastle.Style.Castle1);
        resetHeroHand(new List<ChessmanData> { buildCastlesData(1.0f, heroKeepScore, dungeonKeepScore) },
                   new List<ChessmanData> { leaderData() });
        resetDungeonHand(new List<ChessmanData> { defaultData(1.0f, 1.0f) }, null);

        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, point);
        yield return pass("heroIdle");
        // Expects a loss of 1 + 1 rather than 10 + 1, which shows the existing castle's keep score
        // was left in place.
        test(gm.dungeon.campHp, gm.dungeon.maxCampHp - oldKeepScore - 1, "Shouldn't create a castle if there's already a castle");
    }

    private ChessmanData defaultData(float power, float hp) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        return data;
    }

    private ChessmanData buildCastlesData(float power, float heroKeepScore, float dungeonKeepScore) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        // BuildCastles is attached as a DidEnterBattlefield component. Both keep scores are passed
        // as strings in the param dictionary.
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "BuildCastles";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["heroKeepScore"] = heroKeepScore.ToString();
        data.components[1].param["dungeonKeepScore"] = dungeonKeepScore.ToString();

        return data;
    }

    private ChessmanData leaderData() {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = 99;
        data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        // The fireball's own settings are nested as a JSON string: an action cost of 1 sp against
        // the leader's 99 sp, and power 99.
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";

        return data;
    }
}
