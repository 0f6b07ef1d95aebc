/*
 * Checks the CriticalStrike condition: a hero attacker built by criticalChessmanData hits dungeon
 * units in the same row, and each target's hp is compared against the expected damage. Each case
 * resets the battlefield with two or three units, yields pass("heroIdle") so the attack resolves,
 * then reads the units back by position. The groups cover plain damage under several combat
 * component names, penetration across two targets, a Defense condition on the target, an Enrage
 * reaction and a Shooter condition on the attacker. In every case the attacker has power 1 and
 * critical power 2 against 4-hp targets, so each expected hp is a small whole number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 測試必殺攻擊
/// </summary>
public class TestCriticalStrike : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test damage");
        // The same scenario runs with three combat component names, passed through to
        // criticalChessmanData, so the critical bonus is checked under each of them.
        yield return StartCoroutine(testDamage("AttackNearOne"));
        yield return StartCoroutine(testDamage("RemoteAttack"));
        yield return StartCoroutine(testDamage("CrossOne"));
        yield return StartCoroutine(testDamageWithPenetrationAttack());
        endTestCaseGroup();

        startTestCaseGroup("Test defense");
        yield return StartCoroutine(testDefense());
        endTestCaseGroup();

        startTestCaseGroup("Test enrage");
        yield return StartCoroutine(testEnrage());
        endTestCaseGroup();

        startTestCaseGroup("Test shooter");
        yield return StartCoroutine(testShooter());
        endTestCaseGroup();
    }

    /// <summary>
    /// 測試必殺攻撃造成傷害
    /// </summary>
    IEnumerator testDamage(string combatName)
    {
        // The expected hp is maxHp - power - criticalPower: with a 4-hp target that is 4 - 1 - 2 =
        // 1.
        float power = 1;
        float criticalPower = 2;
        Vector3[] points = new Vector3[] { new Vector3(1, 2), new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = criticalChessmanData(power, criticalPower, combatName).toJson();
        resetBattlefield(startData);
        // Hp is read only after this yield, so the attack is expected to have resolved by then.
        yield return pass("heroIdle");
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        test(c0.hp, c0.maxHp - power - criticalPower, "Critical strike should work");
    }
    
    /// <summary>
    /// 測試必殺攻撃洗透攻撃
    /// </summary>
    IEnumerator testDamageWithPenetrationAttack()
    {
        float power = 1;
        float criticalPower = 2;
        // The first point is a Vector2, which converts implicitly to a Vector3 with z 0, giving
        // the cell (0,2) two steps from the attacker at (2,2) in the same row.
        Vector3[] points = new Vector3[] { new Vector2(0, 2), new Vector3(1, 2), new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        // PenetrationAttack is the combat component here, so both dungeon units at (0,2) and (1,2)
        // are expected to be hit.
        startData[2].customize = criticalChessmanData(power, criticalPower, "PenetrationAttack").toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        // Each target is expected to take the full 1 + 2 damage and end at 4 - 3 = 1.
        test(c0.hp, c0.maxHp - power - criticalPower, "Critical strike should work to all combat target");
        test(c1.hp, c1.maxHp - power - criticalPower, "Critical strike should work to all combat target");
    }

    /// <summary>
    /// 測試防不住必殺攻撃
    /// </summary>
    IEnumerator testDefense()
    {
        float hp = 4;
        // The target's Defense value of 2 exceeds the attacker's normal power of 1.
        float defensePower = 2;

        float power = 1;
        float criticalPower = 2;
        Vector3[] points = new Vector3[] { new Vector3(1, 2), new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defenseChessmanData(hp, defensePower).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = criticalChessmanData(power, criticalPower, "AttackNearOne").toJson();
        resetBattlefield(startData);
        yield return pass("heroIdle");
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        // Defense is expected to reduce only the normal power, clamped between 0 and power:
        // Clamp(1 - 2, 0, 1) = 0, so the expected hp is 4 - 0 - 2 = 2.
        float expectedLastPower = UnityEngine.Mathf.Clamp(power - defensePower, 0, power);
        test(c0.hp, c0.maxHp - expectedLastPower - criticalPower, "Defense should not work on critical strike");
    }
    
    /// <summary>
    /// 測試受到必殺可發動攻撃力UP
    /// </summary>
    IEnumerator testEnrage()
    {
        float power = 1;
        float criticalPower = 2;
        Vector3[] points = new Vector3[] { new Vector3(1, 2), new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // enrageChessmanData gives the target power 1 and an Enrage component that reacts to
        // damage taken.
        startData[0].customize = enrageChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = criticalChessmanData(power, criticalPower, "AttackNearOne").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        ConditionData defenseData = new ConditionData();
        defenseData.name = "Defense";
        defenseData.param = new Dictionary<string, string>();
        defenseData.param["reduceAmount"] = "10"; // enrage test
        // The Defense condition is added at runtime through c0.cm.addCondition with null as the
        // second argument, not through card data; its reduceAmount of 10 far exceeds power 1, so
        // only the 2 critical points should land, leaving 4 - 2 = 2.
        c0.cm.addCondition(defenseData, null);
        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp - criticalPower, "Defense should not work on critical strike");
        // The target started with power 1, and taking the critical damage is expected to raise its
        // power above originalPower.
        test(c0.power > c0.originalPower, true, "Critical strike should trigger enrage");
    }

    /// <summary>
    /// 測試射手防不住必殺攻撃
    /// </summary>
    IEnumerator testShooter()
    {
        float power = 1;
        float criticalPower = 2;
        Vector3[] points = new Vector3[] { new Vector3(1, 2), new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = criticalChessmanData(power, criticalPower, "AttackNearOne").toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        ConditionData shooterData = new ConditionData();
        shooterData.name = "Shooter";
        shooterData.param = new Dictionary<string, string>();
        shooterData.param["reduceAmount"] = "10";
        // The Shooter condition goes on the attacker c1, not the target.
        c1.cm.addCondition(shooterData, null);
        yield return pass("heroIdle");
        // The expectation 4 - 2 = 2 counts only criticalPower, so the 1 point of normal power is
        // expected not to reach c0 while the critical part stays whole.
        test(c0.hp, c0.maxHp - criticalPower, "Shooter should not modify critical damage");
    }

    /// <summary>
    /// 預設卡片
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        // Power is 0 and hp equals maxHp, so the checks can use maxHp as the target's starting hp.
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }

    /// <summary>
    /// 必殺攻撃卡片
    /// </summary>
    ChessmanData criticalChessmanData(float power, float criticalPower, string combatName)
    {
        // hp is fixed at 4 while power comes from the caller; the single component is a UnitCombat
        // named by combatName with a range parameter of 4.
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = combatName;
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param.Add("range", "4");
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "CriticalStrike";
        data.conditions[0].param = new Dictionary<string, string>();
        // The checks expect exact hp values, which only holds if the critical strike lands on this
        // one attack; percent is set to 100 for that.
        data.conditions[0].param.Add("percent", "100");
        // criticalPower is written with ToString, so 2f becomes "2" in the parameter dictionary.
        data.conditions[0].param.Add("power", criticalPower.ToString());
        return data;
    }

    /// <summary>
    /// 防禦弾卡片
    /// </summary>
    ChessmanData defenseChessmanData(float hp, float defensePower)
    {
        // Adds a Defense condition on top of defaultData; reduceAmount carries the defense value
        // as a string, 2 in testDefense.
        ChessmanData data = defaultData(hp);
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Defense";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param["reduceAmount"] = defensePower.ToString();
        return data;
    }

    /// <summary>
    /// 激怒卡片
    /// </summary>
    ChessmanData enrageChessmanData()
    {
        // Unlike defaultData this unit has power 1 and no MoveToBattlefield action; its only
        // component has type DidTakeDamage, which testEnrage checks as a rise in power after being
        // hit.
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.DidTakeDamage;
        data.components[0].name = "Enrage";
        return data;
    }
}
