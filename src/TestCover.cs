/*
 * Checks the Cover condition, which is expected to raise a unit's max hp while a unit carrying the
 * matching tag is on the field. Each case builds a new battlefield from DungeonChessmanStartData
 * whose customize field holds card data from defaultData or coverData serialized with toJson, then
 * compares maxHp against originalHp. startTest waits for the heroIdle state before opening its one
 * test group, and the cases run one after another, each resetting the battlefield so nothing
 * carries over between them. The enemy case also gives the hero a leader and uses its skill to
 * remove the tagged unit, then checks that the bonus goes away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 測試戒心原素效果
/// </summary>
public class TestCover : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // The cases start only once the game reports heroIdle, so setup always begins from the
        // hero's idle state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        // Each case is started with StartCoroutine and awaited, so the three cases run strictly in
        // order inside one group.
        yield return StartCoroutine(testNoTag());
        yield return StartCoroutine(testAlly());
        yield return StartCoroutine(testEnemy());
        endTestCaseGroup();
    }

    /// <summary>
    /// 不會取得己方標籤
    /// </summary>
    IEnumerator testNoTag()
        {
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // The only unit placed on the field gets a null tag, so defaultData leaves its tag unset
        // and no unit on the board carries tag_test.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(null).toJson();
        resetBattlefield(startData);
        List<ChessmanData> heroHandList = new List<ChessmanData>();
        // The Cover card looks for tag_test and carries that tag itself, so this case also shows
        // that the unit's own tag is expected not to count toward the bonus.
        heroHandList.Add(coverData("tag_test"));
        resetHeroHand(heroHandList);
        yield return heroDrawFullHand();
        // Hand slot 0 is played onto points[1], which is why the check below reads the unit back
        // from that cell.
        yield return playHandChessmanOn(0, points[1]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.maxHp, c1.originalHp, "Should not increase max hp without correct tag");
    }
    
    /// <summary>
    /// 取得己方標籤
    /// </summary>
    IEnumerator testAlly()
    {
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        // Both units are on the hero side: the plain unit carries tag_test and the Cover unit
        // looks for it, so the bonus is expected as soon as the battlefield is reset, with no card
        // played.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("tag_test").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = coverData("tag_test").toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.maxHp > c1.originalHp, true, "Should increase max hp with correct tag");
        // Nothing is awaited in this case; the yield keeps the method an iterator so startTest can
        // run it with StartCoroutine.
        yield return null;
    }
    
    /// <summary>
    /// 取得敵方標籤
    /// </summary>
    IEnumerator testEnemy()
    {
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("tag_test").toJson();
        // The Cover unit is on the dungeon side while the tagged unit is a hero, checking that a
        // tag on the opposing camp still counts.
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = coverData("tag_test").toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaderList = new List<ChessmanData>();
        leaderList.Add(leaderData());
        // Only the leader list is filled here; the leader built by leaderData is needed for
        // useLeaderSkillOn below.
        resetHeroHand(null, leaderList);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.maxHp > c1.originalHp, true, "Should increase max hp with correct tag");

        // The skill is aimed at points[0], the tagged unit with 1 hp, while leaderData gives it a
        // power of 99; c1 is the reference taken before the skill, so the same unit is checked for
        // its max hp falling back to originalHp.
        yield return useLeaderSkillOn(0, points[0]);
        test(c1.maxHp, c1.originalHp, "Max hp should return to original value after tag chessman was killed");
    }

    /// <summary>
    /// 預設卡片
    /// </summary>
    ChessmanData defaultData(string tagName)
    {
        // Builds a unit with power 0 and 1/1 hp whose only component is the MoveToBattlefield
        // action; a null or empty tagName leaves tag unassigned instead of holding an empty entry.
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        if(!string.IsNullOrEmpty(tagName))
        {
            data.tag = new string[] { tagName };
        }
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// 受身標籤卡片
    /// </summary>
    ChessmanData coverData(string tagName)
    {
        // Starts from defaultData with the same tagName, so the Cover unit carries the very tag it
        // searches for.
        ChessmanData data = defaultData(tagName);
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Cover";
        data.conditions[0].param = new Dictionary<string, string>();
        // The tag to search for is passed to the Cover condition through its tag parameter.
        data.conditions[0].param["tag"] = tagName;
        return data;
    }

    /// <summary>
    /// 變身效果卡片
    /// </summary>
    ChessmanData transformData(string tagName)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.tag = new string[] { tagName };
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.BattleEnd;
        data.components[1].name = "UnitTransform";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["transformId"] = "12";
        return data;
    }

    /// <summary>
    /// 主角卡片
    /// </summary>
    ChessmanData leaderData()
    {
        // sp and maxSp are 99 while the action's actionSP parameter is 1, so the leader has points
        // to spare for the skill.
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
        data.components[0].name = "ActionOnBattlefield";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpFireball";
        // The action's own parameters are nested as a JSON string inside the dictionary value,
        // with the numbers written as strings.
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
        return data;
    }
}
