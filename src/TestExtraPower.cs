/*
 * Exercises power-changing conditions on a single hero-camp unit at (2, 2) with power 1, hp 4 and
 * max 4. Each case resets the battlefield, waits for the hero's idle state, adds conditions named
 * ExtraPower, PowerUpOneTurn or PowerAuraEffect through the unit's condition manager, and checks
 * power against a baseline read after setup. The cases take bonuses away in three ways:
 * removeCondition with a kept handle, a leader skill aimed at the unit's cell, or letting a turn
 * pass. startTest awaits each case in order inside named groups, and the builders at the end
 * supply the unit, condition and leader definitions.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class TestExtraPower : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // The cases only start after the game first reaches heroIdle.
        yield return waitForState("heroIdle");

        // The same add-and-remove case runs with amounts 1, 10 and 100. On a power-1 unit each run
        // expects 2, 11 and 101 respectively, and then a return to exactly 1.
        startTestCaseGroup("Test add and remove power");
        yield return StartCoroutine(testChangePower(1));
        yield return StartCoroutine(testChangePower(10));
        yield return StartCoroutine(testChangePower(100));
        endTestCaseGroup();

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();
        
        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();

        // The four aura cases cover both add orders (extra power first or aura first) and, for
        // each order, removing either the extra power or the aura.
        startTestCaseGroup("Test with power aura effect");
        yield return StartCoroutine(testwithPowerAuraEffect1());
        yield return StartCoroutine(testwithPowerAuraEffect2());
        yield return StartCoroutine(testwithPowerAuraEffect3());
        yield return StartCoroutine(testwithPowerAuraEffect4());
        endTestCaseGroup();

        startTestCaseGroup("Test power up one turn");
        yield return StartCoroutine(testPowerUpOneTurn(1));
        endTestCaseGroup();

        startTestCaseGroup("Test power up one turn with extra power");
        yield return StartCoroutine(testPowerUpOneTurnWithExtraPower1());
        yield return StartCoroutine(testPowerUpOneTurnWithExtraPower2());
        endTestCaseGroup();

        // The last two groups pair the one-turn bonus with a second bonus, added in each order.
        startTestCaseGroup("Test power up one turn with power aura effect");        
        yield return StartCoroutine(testPowerUpOneTurnWithPowerAuraEffect1());
        yield return StartCoroutine(testPowerUpOneTurnWithPowerAuraEffect2());
        endTestCaseGroup();
    }
        
    /// <summary>
    /// amount is the bonus under test; the kept Condition handle is what removeCondition receives
    /// afterwards.
    /// </summary>
    private IEnumerator testChangePower(float powerAmount)
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = powerAmount;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        // defaultData(power, hp, maxHp) gives power 1, hp 4 and max 4, serialized to JSON as the
        // unit's customization.
        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;

        Condition extraPower = c.cm.addCondition(extraPowerData(amount)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amount, "Chessman's power should be increased");

        c.cm.removeCondition(extraPower);
        yield return new WaitForSeconds(1);

        test(c.power, oldPower, "Chessman's power should be reverted");
    }

    /// <summary>
    /// Two ExtraPower conditions of 1 each are expected to stack as separate entries: power goes 1
    /// → 3, and the manager holds two IModifyPower conditions.
    /// </summary>
    private IEnumerator testMerge()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = 1;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);

        float oldPower = c.power;

        c.cm.addCondition(extraPowerData(amount)); 
        yield return new WaitForSeconds(1);

        c.cm.addCondition(extraPowerData(amount)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amount*2, "Should add max hp twice");
        test(c.cm.getConditions<IModifyPower>().Count, 2, "There should be 2 conditions");
    }

    /// <summary>
    /// Dispel case: the hero hand is replaced with a single dispel leader, and its skill is then
    /// used on the unit's cell. Afterwards the extra +1 power is expected to be gone, with no
    /// IModifyPower condition left.
    /// </summary>
    private IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = 1;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        // Called after resetBattlefield and before the first pass; the one ChessmanData in the
        // list is the leader built by dispelLeaderData.
        resetHeroHand(null, new List<ChessmanData>{dispelLeaderData()});

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);

        float oldPower = c.power;

        c.cm.addCondition(extraPowerData(amount)); 
        yield return new WaitForSeconds(1);

        // The checks follow this yield directly, with no extra one-second wait.
        yield return useLeaderSkillOn(0, points[0], 0);//use leader skill to dispel c

        test(c.power, oldPower, "Chessman's power should be reverted");
        test(c.cm.getConditions<IModifyPower>().Count, 0, "There should be no condition");
    }

    /// <summary>
    /// Aura case 1: extra +1 and then aura +2 on power 1 gives 4, and removing the extra-power
    /// handle leaves 3.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfExtraPower = 1;
        float amountOfPowerAuraEffect = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData>{dispelLeaderData()});

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;
        // Only the extra-power handle is kept here, since it is the one removed later.
        Condition extraPower = c.cm.addCondition(extraPowerData(amountOfExtraPower)); 
        yield return new WaitForSeconds(1);

        c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfExtraPower+amountOfPowerAuraEffect, 
             "Should add 2 kinds of hp");

        c.cm.removeCondition(extraPower);
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfPowerAuraEffect, 
             "Should remove extra power");
    }


    /// <summary>
    /// Aura case 2 has the same setup, but the aura handle is removed. Power is expected to stay at
    /// 4, so removeCondition on a PowerAuraEffect is expected not to take its bonus away.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect2()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfExtraPower = 1;
        float amountOfPowerAuraEffect = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData>{dispelLeaderData()});

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;
        c.cm.addCondition(extraPowerData(amountOfExtraPower)); 
        yield return new WaitForSeconds(1);

        Condition powerAuraEffect = c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfExtraPower+amountOfPowerAuraEffect, 
             "Should add 2 kinds of hp");

        c.cm.removeCondition(powerAuraEffect);
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfExtraPower+amountOfPowerAuraEffect, 
             "Shouldn't remove power aura effect");
    }
    /// <summary>
    /// Aura case 3 reverses the add order of case 1 (aura first, then extra); the expected totals
    /// are unchanged: 4, then 3 after removing the extra power.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect3()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfExtraPower = 1;
        float amountOfPowerAuraEffect = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData>{dispelLeaderData()});

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;
        c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect)); 
        yield return new WaitForSeconds(1);

        Condition extraPower = c.cm.addCondition(extraPowerData(amountOfExtraPower)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfPowerAuraEffect+amountOfExtraPower, 
             "Should add 2 kinds of hp");

        c.cm.removeCondition(extraPower);
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfPowerAuraEffect, 
             "Should remove extra power");
    }


    /// <summary>
    /// Aura case 4 reverses the add order of case 2; removing the aura handle is again expected to
    /// leave power at 4.
    /// </summary>
    private IEnumerator testwithPowerAuraEffect4()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfExtraPower = 1;
        float amountOfPowerAuraEffect = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);
        resetHeroHand(null, new List<ChessmanData>{dispelLeaderData()});

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;
        Condition powerAuraEffect = c.cm.addCondition(powerAuraEffectData(amountOfPowerAuraEffect)); 
        yield return new WaitForSeconds(1);

        c.cm.addCondition(extraPowerData(amountOfExtraPower)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfPowerAuraEffect+amountOfExtraPower, 
             "Should add 2 kinds of hp");

        c.cm.removeCondition(powerAuraEffect);
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amountOfPowerAuraEffect+amountOfExtraPower,
             "Shouldn't remove power aura effect");
    }
    /// <summary>
    /// PowerUpOneTurn is never removed explicitly. Power 1 + amount is expected to fall back to 1
    /// once play returns to heroIdle after the opponent's turn.
    /// </summary>
    private IEnumerator testPowerUpOneTurn(float powerAmount)
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = powerAmount;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;

        c.cm.addCondition(powerUpOneTurnData(amount)); 
        yield return new WaitForSeconds(1);

        test(c.power, oldPower+amount, "Chessman's power should be increased");
        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c.power, oldPower, "Chessman's power should be reverted");
    }

    /// <summary>
    /// One-turn +1 is added before extra +2, with both added before a single wait. Power is
    /// expected to be 4 during the turn and 3 after it, with only the one-turn bonus dropped.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithExtraPower1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfPowerUpOneTurn = 1;
        float amountOfExtraPower = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;

        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn)); 
        c.cm.addCondition(extraPowerData(amountOfExtraPower));
        yield return new WaitForSeconds(1);

        test(c.power, 
             oldPower+amountOfPowerUpOneTurn+amountOfExtraPower, 
             "Chessman's power should be increased");

        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c.power, 
             oldPower+amountOfExtraPower, 
             "PowerUpOneTurn should be removed");
    }
    
    /// <summary>
    /// Same as the previous case with the add order swapped, so the expected values 4 and then 3
    /// must hold regardless of order.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithExtraPower2()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2,2),
        };

        float amountOfPowerUpOneTurn = 1;
        float amountOfExtraPower = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;

        c.cm.addCondition(extraPowerData(amountOfExtraPower));
        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn)); 
        yield return new WaitForSeconds(1);

        test(c.power, 
             oldPower+amountOfPowerUpOneTurn+amountOfExtraPower, 
             "Chessman's power should be increased");

        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c.power, 
             oldPower+amountOfExtraPower, 
             "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// Adds PowerUpOneTurn, then a condition built by extraPowerData with the value named
    /// amountOfPowerAuraEffect (2). Power is expected to be 4, then 3 after the turn.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithPowerAuraEffect1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfPowerUpOneTurn = 1;
        float amountOfPowerAuraEffect = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;

        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn)); 
        c.cm.addCondition(extraPowerData(amountOfPowerAuraEffect));
        yield return new WaitForSeconds(1);

        test(c.power, 
             oldPower+amountOfPowerUpOneTurn+amountOfPowerAuraEffect, 
             "Chessman's power should be increased");

        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c.power, 
             oldPower+amountOfPowerAuraEffect, 
             "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// The previous case with the add order swapped; the expected values are again 4 and then 3.
    /// </summary>
    private IEnumerator testPowerUpOneTurnWithPowerAuraEffect2()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2,2),
        };

        float amountOfPowerUpOneTurn = 1;
        float amountOfPowerAuraEffect = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = defaultData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c = gm.bf.unitController.getChessman(points[0]);
        float oldPower = c.power;

        c.cm.addCondition(extraPowerData(amountOfPowerAuraEffect));
        c.cm.addCondition(powerUpOneTurnData(amountOfPowerUpOneTurn)); 
        yield return new WaitForSeconds(1);

        test(c.power, 
             oldPower+amountOfPowerUpOneTurn+amountOfPowerAuraEffect, 
             "Chessman's power should be increased");

        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c.power, 
             oldPower+amountOfPowerAuraEffect, 
             "PowerUpOneTurn should be removed");
    }

    /// <summary>
    /// Builds the unit used in every case: id "0", Unit type, fixed atlas and sprite, and power
    /// copied into originalPower.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData cm = new ChessmanData();
        cm.id = "0";
        cm.type = Chessman.ChessmanType.Unit;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "chessman 0";
        cm.power = cm.originalPower = power;
        cm.hp = hp;
        cm.maxHp = maxHp;

        return cm;
    }

    /// <summary>
    /// The three condition builders share the parameter key "additionPower" and differ only in
    /// condition name; the amount is stored as float.ToString text.
    /// </summary>
    private ConditionData extraPowerData(float power)
    {
        var c = new ConditionData();
        c.name = "ExtraPower";
        c.param = new Dictionary<string, string>();
        c.param.Add("additionPower", power.ToString());

        return c;
    }

    private ConditionData powerUpOneTurnData(float power)
    {
        var c = new ConditionData();
        c.name = "PowerUpOneTurn";
        c.param = new Dictionary<string, string>();
        c.param.Add("additionPower", power.ToString());

        return c;
    }

    private ConditionData powerAuraEffectData(float power)
    {
        var c = new ConditionData();
        c.name = "PowerAuraEffect";
        c.param = new Dictionary<string, string>();
        c.param.Add("additionPower", power.ToString());

        return c;
    }

    /// <summary>
    /// Builds a Leader with sp and maxSp of 99 and one ChessmanAction component named
    /// ActionOnPoint. Its param names the inner action "ImpDispel" and carries that action's own
    /// parameters as a JSON string.
    /// </summary>
    private ChessmanData dispelLeaderData()
    {
        ChessmanData cm = new ChessmanData();

        cm.type = Chessman.ChessmanType.Leader;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "head hero mage";
        cm.type = Chessman.ChessmanType.Leader;
        cm.sp = cm.maxSp = 99;

        cm.components = new ChessmanComponentData[1];
        cm.components[0] = new ChessmanComponentData();
        cm.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cm.components[0].name = "ActionOnPoint";
        cm.components[0].param = new Dictionary<string, string>();
        cm.components[0].param["name"] = "ImpDispel";
        // The inner JSON sets actionSP to "1", far below the 99 sp given above.
        cm.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return cm;
    }
}
