/*
 * Checks the PoisonedWeapon component. A unit carrying it should leave one IPoison condition on
 * each unit its combat attack damages, and that target should lose the attack's power plus the
 * damage param by the end of the pass. Each scenario builds the field from
 * poisonedWeaponChessmanData and defaultData, records target hp, runs one pass to heroIdle, and
 * compares hp and getConditions<IPoison> with the expected result. The cases cover a near attack,
 * a penetrating attack on two targets, a target out of reach, a leader dispel before the pass, and
 * Alert damage, which must not poison.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPoisonedWeapon : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test with attacking");
        yield return StartCoroutine(testWithAttackNearOne());
        yield return StartCoroutine(testWithPenetrationAttack());
        endTestCaseGroup();

        startTestCaseGroup("Test without attacking");
        yield return StartCoroutine(testWithoutAttacking());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();

        startTestCaseGroup("Test other damages");
        yield return StartCoroutine(testOtherDamages());
        endTestCaseGroup();
	}

    /// <summary>
    /// The hero attacker at (0,0) has power 1 and damage 1; the dungeon target at (1,0) has hp 10.
    /// Expected hp after the pass is 10 - 1 - 1 = 8: one point from the attack and one from the
    /// poison.
    /// </summary>
    System.Collections.IEnumerator testWithAttackNearOne()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0),
            new Vector3(1, 0)
        };
        float damage = 1;
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = poisonedWeaponChessmanData(1, 4, 4, damage, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 10, 10).toJson();
        resetBattlefield(startData);

        var c = gm.bf.unitController.getChessman(points[1]);
        float oldHp = c.hp;

        yield return pass("heroIdle");

        // The null check comes first because getConditions is expected to return null when no
        // poison is present, as testWithoutAttacking asserts.
        test(c.cm.getConditions<IPoison>() != null && c.cm.getConditions<IPoison>().Count == 1, true, "Should be poisoned");
        test(c.hp, oldHp - 1 - damage, "Should take damage and be poisoned when battle end");
    }

    /// <summary>
    /// poisonedWeaponChessmanData gives PenetrationAttack range 4, so from (0,0) both targets at
    /// (2,0) and (4,0) are expected to be hit. Each must end with one IPoison and hp 10 - 1 - 1 =
    /// 8, so poison is applied per damaged target.
    /// </summary>
    System.Collections.IEnumerator testWithPenetrationAttack()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0),
            new Vector3(2, 0),
            new Vector3(4, 0)
        };
        float damage = 1;
        var startData = new DungeonChessmanStartData[3];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = poisonedWeaponChessmanData(1, 4, 4, damage, "PenetrationAttack").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 10, 10).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(2, 10, 10).toJson();
        resetBattlefield(startData);

        var c1 = gm.bf.unitController.getChessman(points[1]);
        float oldHp1 = c1.hp;
        var c2 = gm.bf.unitController.getChessman(points[2]);
        float oldHp2 = c2.hp;

        yield return pass("heroIdle");

        test(c1.cm.getConditions<IPoison>() != null && c1.cm.getConditions<IPoison>().Count == 1, true, "Chessman 1 should be poisoned");
        test(c1.hp, oldHp1 - 1 - damage, "Chessman 1 should take damage and be poisoned when battle end");
        test(c2.cm.getConditions<IPoison>() != null && c2.cm.getConditions<IPoison>().Count == 1, true, "Chessman 2 should be poisoned");
        test(c2.hp, oldHp2 - 1 - damage, "Chessman 2 should take damage and be poisoned when battle end");
    }

    /// <summary>
    /// The target at (4,0) is out of AttackNearOne's expected reach from (0,0). It must end the
    /// pass with no poison and its full hp of 10.
    /// </summary>
    System.Collections.IEnumerator testWithoutAttacking()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0),
            new Vector3(4, 0)
        };
        float damage = 1;
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = poisonedWeaponChessmanData(1, 4, 4, damage, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 10, 10).toJson();
        resetBattlefield(startData);

        var c = gm.bf.unitController.getChessman(points[1]);
        float oldHp = c.hp;

        yield return pass("heroIdle");

        test(c.cm.getConditions<IPoison>(), null, "Shouldn't be poisoned");
        test(c.hp, oldHp, "Shouldn't take damage and be poisoned when battle end");
    }

    /// <summary>
    /// Same layout as testWithAttackNearOne, but before the pass the hero leader casts ImpDispel on
    /// the attacker at (0,0). The target must lose only the attack's 1 point, ending at 9, with no
    /// poison.
    /// </summary>
    System.Collections.IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0),
            new Vector3(1, 0)
        };
        float damage = 1;
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = poisonedWeaponChessmanData(1, 4, 4, damage, "AttackNearOne").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 10, 10).toJson();
        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(dispelLeaderData());
        resetHeroHand(null, heroHand);
        yield return useLeaderSkillOn(0, points[0], 0);

        // oldHp is read after the dispel, so the expected 9 is measured against the hp held when
        // the pass begins.
        var c = gm.bf.unitController.getChessman(points[1]);
        float oldHp = c.hp;

        yield return pass("heroIdle");

        test(c.cm.getConditions<IPoison>(), null, "Should be dispelled");
        test(c.hp, oldHp - 1, "Should take damage but not be poisoned when battle end");
    }
    
    /// <summary>
    /// A dungeon poisoned-weapon unit at (0,0) with power 0 and hp 1 gets an Alert component at
    /// runtime, with percent 100 and power 1. When the hero plays a power 0, hp 99 unit at (4,4),
    /// that unit must drop to 98 at once. It must gain no poison, because Alert is not a
    /// UnitCombat, and must still be at 98 after the pass.
    /// </summary>
    System.Collections.IEnumerator testOtherDamages()
    {
        float alertPower = 1;
        Vector3[] points = new Vector3[]{
            Vector3.zero,
            new Vector3(4, 4)
        };
        
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = poisonedWeaponChessmanData(0, 1, 1, 1, "AttackNearOne").toJson();
        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        ChessmanComponentData alertData = new ChessmanComponentData();
        alertData.type = ChessmanComponent.Type.DidEnterBattlefield;
        alertData.name = "Alert";
        alertData.param = new Dictionary<string, string>();
        alertData.param["percent"] = "100";
        // alertPower is float 1, so ToString gives "1", the same text form the damage param uses.
        alertData.param["power"] = alertPower.ToString();
        c0.addComponent(alertData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(defaultData(0, 99, 99));
        resetHeroHand(heroHand);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[1], 0);

        var c1 = gm.bf.unitController.getChessman(points[1]);
        test(c1.hp, c1.maxHp - alertPower, "C1 should take damage from alert of c0");
        test(c1.cm.getConditions<IPoison>(), null, "Should not add poison to c1 since it isn't an UnitCombat");

        yield return pass("heroIdle");

        test(c1.hp, c1.maxHp - alertPower, "No poison on c1, should keep its hp");
    }


    /// <summary>
    /// A unit with the given stats and only a MoveToBattlefield action. It has no UnitCombat,
    /// unlike poisonedWeaponChessmanData.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        var data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        return data;
    }

    /// <summary>
    /// Pairs the combat named by combatName with a DidTakeDamage component named PoisonedWeapon,
    /// whose damage param is the float as a string, so 1 becomes "1".
    /// </summary>
    ChessmanData poisonedWeaponChessmanData(float power, float hp, float maxHp, float damage, string combatName)
    {
        var data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = combatName;
        // Only PenetrationAttack gets a range param, fixed at "4"; AttackNearOne gets none.
        if (combatName == "PenetrationAttack")
        {
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param["range"] = "4";
        }
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidTakeDamage;
        data.components[1].name = "PoisonedWeapon";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["damage"] = damage.ToString();

        return data;
    }

    /// <summary>
    /// A Leader with sp 99 whose ActionOnPoint names ImpDispel. Its JSON param sets only actionSP
    /// 1, with no id.
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        var data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";

        data.type = Chessman.ChessmanType.Leader;
        data.sp = data.maxSp = 99;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDispel";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return data;
    }
}
