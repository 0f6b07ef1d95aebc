/*
 * Runs gameplay tests for a chessman component of type OnLeaderSkill named "MagicHeal", which
 * carries one "amount" parameter. startTest waits for the "heroIdle" state, then yields each case
 * in turn inside named test case groups, so a case starts only after the previous one has
 * finished. Each case builds the battlefield from DungeonChessmanStartData whose customize field
 * holds ChessmanData turned into JSON by the builders at the bottom, gives a hand a leader with
 * one ActionOnPoint component, and uses that leader's skill. It then reads a chessman back by grid
 * point through gm.bf.unitController and compares its hp with the expected value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMagicHeal : GamePlayTestScript
{
    #region API functions
    /// <summary>
    /// Cases run in a fixed order and each one calls resetBattlefield and a hand reset itself, so
    /// no case depends on board state left by an earlier one.
    /// </summary>
    public override IEnumerator startTest()
    {
        // Setup waits until the game reports the "heroIdle" state before the first
        // resetBattlefield.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test when our hero uses skill");
        yield return StartCoroutine(testWhenOurHeroUsesSkill1());
        yield return StartCoroutine(testWhenOurHeroUsesSkill2());
        yield return StartCoroutine(testWhenOurHeroUsesSkill3());
        yield return StartCoroutine(testWhenOurHeroUsesSkill4());
        endTestCaseGroup();

        startTestCaseGroup("Test when enemy's hero uses skill");
        yield return StartCoroutine(testWhenEnemyHeroUsesSkill1());
        yield return StartCoroutine(testWhenEnemyHeroUsesSkill2());
        endTestCaseGroup();

        startTestCaseGroup("Test with remote friends");
        yield return StartCoroutine(testWithRemoteFriends());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled by the hero");
        yield return StartCoroutine(testWhenDispelledByHero());
        endTestCaseGroup();

        startTestCaseGroup("Test with backfire");
        yield return StartCoroutine(testWithBackFire());
        endTestCaseGroup();
    }

    #endregion

    #region Test cases
    /// <summary>
    /// A hero-camp unit at (0,0) with hp 2 of max 4 stands beside a hero-camp healer at (0,1) with
    /// amount 1. Using the leader skill on (0,0) must raise hp by exactly the amount: 2 + 1 = 3,
    /// still below max.
    /// </summary>
    IEnumerator testWhenOurHeroUsesSkill1()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The arguments are power 2, hp 2, maxHp 4, which leaves 2 points of headroom for the
        // heal.
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        // The board is rebuilt first, because chessmen are later looked up by point and must
        // already exist.
        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        // The leader goes in the second argument with the first left null, the same layout every
        // hero leader-skill case here uses.
        resetHeroHand(null, p);

        // c is read back after the skill resolves, so the assertion depends on this reference
        // reflecting the updated hp.
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        // The hp is taken before the skill so that the change can be measured afterwards.
        float oldHp = c.hp;
        // The skill targets the damaged unit at points[0], not the healer at points[1].
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, oldHp + amount, "Chessman should be added HP");
    }

    /// <summary>
    /// Checks clamping: amount 3 on hp 2 would give 5, but maxHp is 4, so hp must end at exactly
    /// maxHp.
    /// </summary>
    IEnumerator testWhenOurHeroUsesSkill2()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 3f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetHeroHand(null, p);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, c.maxHp, "Chessman should be added HP and HP is equal to max HP");
    }

    /// <summary>
    /// The target starts at full hp (4 of 4), so even a heal of 1 must leave hp at maxHp rather
    /// than 5.
    /// </summary>
    IEnumerator testWhenOurHeroUsesSkill3()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.defaultData(2, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetHeroHand(null, p);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, c.maxHp, "Chessman's HP shouldn't be larger than max HP");

    }

    /// <summary>
    /// The target at (0,0) belongs to the Dungeon camp while the healer is Hero camp, so the
    /// target's hp must stay at its starting 2.
    /// </summary>
    IEnumerator testWhenOurHeroUsesSkill4()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetHeroHand(null, p);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, oldHp, "Chessman shouldn't be added HP");
    }

    /// <summary>
    /// The same layout as the first hero case, but the skill belongs to the dungeon leader. The
    /// hero-camp unit is still expected to gain the amount, 2 → 3.
    /// </summary>
    IEnumerator testWhenEnemyHeroUsesSkill1()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        // The hero hand is emptied with two nulls, so the only leader skill available belongs to
        // the dungeon hand.
        resetHeroHand(null, null);
        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetDungeonHand(null, p);
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        yield return useDungeonSkillOn(0, points[0], 0);
        test(c.hp, oldHp + amount, "Chessman should be added HP");
    }

    /// <summary>
    /// The target is Dungeon camp and the healer is Hero camp; the dungeon leader's skill must
    /// leave the target at 2 hp.
    /// </summary>
    IEnumerator testWhenEnemyHeroUsesSkill2()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        resetHeroHand(null, null);
        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetDungeonHand(null, p);
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        yield return useDungeonSkillOn(0, points[0], 0);
        test(c.hp, oldHp, "Chessman shouldn't be added HP");
    }

    /// <summary>
    /// The healer sits at (2,2), two cells away on each axis from the target at (0,0), instead of
    /// at (0,1) as in the other cases. The target's hp is expected not to change.
    /// </summary>
    IEnumerator testWithRemoteFriends()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(2, 2),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetHeroHand(null, p);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, oldHp, "Chessman shouldn't be added HP");
    }

    /// <summary>
    /// Uses a dispel leader on the healer itself. The first use is still expected to heal (0,0) by
    /// 1, and a second use on the same point must heal nothing.
    /// </summary>
    IEnumerator testWhenDispelledByHero()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.defaultData(2, 2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(dispelLeaderData());
        resetHeroHand(null, p);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c.hp;
        // This targets points[1], the healer, yet the assertion checks hp on the unit at
        // points[0].
        yield return useLeaderSkillOn(0, points[1], 0);
        test(c.hp, oldHp + amount, "Chessman should be added HP");

        // The baseline is reset to the value after the first heal (3), so the second check
        // measures only the second use.
        oldHp = c.hp;
        // The second skill use happens only after pass("heroIdle") has completed.
        yield return pass("heroIdle");
        yield return useLeaderSkillOn(0, points[1], 0);
        test(c.hp, oldHp, "Chessman shouldn't be added HP");
    }

    /// <summary>
    /// The target carries a Backfire component with damage 2 and has hp 2. After the skill, no
    /// chessman may remain at (0,0). If 1 hp had been added first, 3 − 2 would leave it alive at 1,
    /// which this assertion rules out.
    /// </summary>
    IEnumerator testWithBackFire()
    {
        Vector3[] points = new Vector3[2] {
            new Vector3(0, 0 ),
            new Vector3(0, 1),
        };

        float amount = 1f;
        float damage = 2;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.backfireChessmanData(2, 2, 4, damage).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = this.magicHealChessmanData(2, 4, 4, amount).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(castTauntLeaderData());
        resetHeroHand(null, p);

        yield return useLeaderSkillOn(0, points[0], 0);
        // Existence is compared with null instead of comparing hp, because the unit is expected to
        // be gone.
        test(gm.bf.unitController.getChessman(points[0]), null, "Chessman with backfire shouldn't be added HP");
    }
    #endregion

    #region ChessmanData
    /// <summary>
    /// Builds a plain unit with no components; power is written to both power and originalPower.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        return d;
    }

    /// <summary>
    /// Builds the same base unit plus one OnLeaderSkill component "MagicHeal". The amount is stored
    /// as a string through float.ToString, so 1f becomes "1".
    /// </summary>
    ChessmanData magicHealChessmanData(float power, float hp, float maxHp, float amount)
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        d.components[0].name = "MagicHeal";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["amount"] = amount.ToString();
        return d;
    }

    /// <summary>
    /// Same base unit with an OnLeaderSkill "Backfire" component whose damage parameter is stored
    /// as a string.
    /// </summary>
    ChessmanData backfireChessmanData(float power, float hp, float maxHp, float damage)
    {
        ChessmanData d = new ChessmanData();
        d.id = "0";
        d.type = Chessman.ChessmanType.Unit;
        d.atlas = "chessman atlas 0";
        d.sprite = "chessman 0";
        d.power = d.originalPower = power;
        d.hp = hp;
        d.maxHp = maxHp;
        d.components = new ChessmanComponentData[1];
        d.components[0] = new ChessmanComponentData();
        d.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        d.components[0].name = "Backfire";
        d.components[0].param = new Dictionary<string, string>();
        d.components[0].param["damage"] = damage.ToString();
        return d;
    }

    /// <summary>
    /// Builds a Leader with sp and maxSp both 99 and a single ChessmanAction component
    /// "ActionOnPoint" that names the action "ImpCastTaunt". Unlike the unit builders, it sets no
    /// id.
    /// </summary>
    ChessmanData castTauntLeaderData()
    {
        var chessmenData = new ChessmanData();
        chessmenData.type = Chessman.ChessmanType.Leader;
        chessmenData.atlas = "chessman atlas 0";
        chessmenData.sprite = "head hero mage";
        chessmenData.type = Chessman.ChessmanType.Leader;
        chessmenData.sp = chessmenData.maxSp = 99;

        //Component
        ChessmanComponentData[] com = new ChessmanComponentData[1];

        com[0] = new ChessmanComponentData();
        com[0].type = ChessmanComponent.Type.ChessmanAction;
        com[0].name = "ActionOnPoint";
        com[0].param = new Dictionary<string, string>();
        com[0].param["name"] = "ImpCastTaunt";
        // The nested parameter is itself a JSON string, escaped inside the C# literal, that sets
        // actionSP to "1".
        com[0].param["param"] = "{\"actionSP\": \"1\"}";
        chessmenData.components = com;

        return chessmenData;
    }

    /// <summary>
    /// Identical to castTauntLeaderData except that the action named is "ImpDispel".
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        var chessmenData = new ChessmanData();
        chessmenData.type = Chessman.ChessmanType.Leader;
        chessmenData.atlas = "chessman atlas 0";
        chessmenData.sprite = "head hero mage";
        chessmenData.type = Chessman.ChessmanType.Leader;
        chessmenData.sp = chessmenData.maxSp = 99;

        //Component
        ChessmanComponentData[] com = new ChessmanComponentData[1];

        com[0] = new ChessmanComponentData();
        com[0].type = ChessmanComponent.Type.ChessmanAction;
        com[0].name = "ActionOnPoint";
        com[0].param = new Dictionary<string, string>();
        com[0].param["name"] = "ImpDispel";
        com[0].param["param"] = "{\"actionSP\": \"1\"}";
        chessmenData.components = com;

        return chessmenData;
    }
    #endregion
}
