/*
 * Plays scripted hp scenarios on a live battlefield. Each test coroutine rebuilds the board with a
 * single hero-camp chessman at (2, 2) and waits for the hero's turn. It then adds or removes
 * max-hp conditions through the chessman's condition manager and compares hp and maxHp with
 * expected values after a short wait. startTest runs the cases one after another inside named
 * groups, so each case finishes its own yields before the next one resets the field. The builders
 * at the bottom produce the chessman and condition data passed to resetBattlefield and
 * addCondition.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class TestExtraHp : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // Nothing is set up until the game first reaches the hero's idle state; every case below
        // calls resetBattlefield itself.
        yield return waitForState("heroIdle");

        // Each group wraps its cases between startTestCaseGroup and endTestCaseGroup, and the
        // cases are awaited through StartCoroutine so they run strictly in order.
        startTestCaseGroup("Test max hp");
        yield return StartCoroutine(testChangeMaxHp1());
        yield return StartCoroutine(testChangeMaxHp2());
        yield return StartCoroutine(testChangeMaxHp3());
        endTestCaseGroup();

        startTestCaseGroup("Test merge");        
        yield return StartCoroutine(testMerge1());
        endTestCaseGroup();

        startTestCaseGroup("Test hp up one turn");        
        yield return StartCoroutine(testHpUpOneTurn());
        endTestCaseGroup();

        startTestCaseGroup("Test hp up one turn with extra hp");        
        yield return StartCoroutine(testHpUpOneTurnWithExtraHp());
        endTestCaseGroup();
    }
        
    /// <summary>
    /// Full-health case: hp and maxHp both start at 4, so adding 1 is expected to give 5/5, and
    /// removing the condition is expected to return 4/4, meaning hp falls together with the cap.
    /// </summary>
    private IEnumerator testChangeMaxHp1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = 1;
        float hp = 4;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        // chessmanData takes (power, hp, maxHp) and is serialized to JSON as the unit's
        // customization; here that is power 1, hp 4, max 4.
        startData[0].customize = chessmanData(1, hp, hp).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c0 = gm.bf.unitController.getChessman(points[0]);

        // Baselines are read from the live chessman after setup, so every check is relative to the
        // values the game actually applied.
        float oldMaxHp = c0.maxHp;
        float oldHp = c0.hp;

        // The returned Condition handle is kept so that this exact instance can be passed to
        // removeCondition later.
        Condition extraHp = c0.cm.addCondition(extraHpData(amount)); 
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp+amount, "Chessman0's hp should be increased");
        test(c0.maxHp, oldMaxHp+amount, "Chessman0's max hp should be increased");

        c0.cm.removeCondition(extraHp);
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp, "Chessman0's hp should be reverted");
        test(c0.maxHp, oldMaxHp, "Chessman0's max hp should be reverted");

    }

    /// <summary>
    /// Damaged case: hp 1 of 4. Adding 1 gives hp 2 and max 5. After removal the cap returns to 4,
    /// and hp is expected to stay at 2 because 2 does not exceed the restored cap.
    /// </summary>
    private IEnumerator testChangeMaxHp2()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = 1;
        float maxHp = 4;
        float hp = 1;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = chessmanData(1, hp, maxHp).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c0 = gm.bf.unitController.getChessman(points[0]);

        float oldMaxHp = c0.maxHp;
        float oldHp = c0.hp;

        Condition extraHp = c0.cm.addCondition(extraHpData(amount)); 
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp+amount, "Chessman0's hp should be increased");
        test(c0.maxHp, oldMaxHp+amount, "Chessman0's max hp should be increased");

        c0.cm.removeCondition(extraHp);
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp+amount, "Keep hp if it isn't larger than max hp");
    }

    /// <summary>
    /// Overflow case: hp 1 of 4 plus 10 gives hp 11 and max 14. On removal the cap drops back to 4
    /// and hp 11 is expected to be clamped to it, so the check compares hp with the live maxHp
    /// instead of a fixed number.
    /// </summary>
    private IEnumerator testChangeMaxHp3()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = 10;
        float maxHp = 4;
        float hp = 1;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = chessmanData(1, hp, maxHp).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c0 = gm.bf.unitController.getChessman(points[0]);

        Condition extraHp = c0.cm.addCondition(extraHpData(amount)); 
        yield return new WaitForSeconds(1);

        c0.cm.removeCondition(extraHp);
        yield return new WaitForSeconds(1);

        test(c0.hp, c0.maxHp, "Clamp hp if it is larger than max hp");
    }

    /// <summary>
    /// Two separate ExtraHp conditions of 1 are expected to stack rather than merge. hp goes 1 → 2
    /// → 3, and the manager should report two IModifyMaxHp entries.
    /// </summary>
    private IEnumerator testMerge1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amount = 1;
        float maxHp = 4;
        float hp = 1;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = chessmanData(1, hp, maxHp).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c0 = gm.bf.unitController.getChessman(points[0]);

        float oldHp = c0.hp;

        c0.cm.addCondition(extraHpData(amount)); 
        yield return new WaitForSeconds(1);

        c0.cm.addCondition(extraHpData(amount)); 
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp+amount*2, "Should add max hp twice");
        test(c0.cm.getConditions<IModifyMaxHp>().Count, 2, "There should be 2 conditions");
    }

    /// <summary>
    /// HpUpOneTurn raises hp and max from 4 to 5. It is expected to expire on its own by the hero's
    /// next idle state, with no removeCondition call, leaving 4/4.
    /// </summary>
    private IEnumerator testHpUpOneTurn()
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

        startData[0].customize = chessmanData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c0 = gm.bf.unitController.getChessman(points[0]);

        float oldMaxHp = c0.maxHp;
        float oldHp = c0.hp;

        c0.cm.addCondition(hpUpOneTurnData(amount)); 
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp+amount, "Chessman0's hp should be increased");
        test(c0.maxHp, oldMaxHp+amount, "Chessman0's max hp should be increased");

        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c0.hp, oldHp, "Chessman0's hp should be reverted");
        test(c0.maxHp, oldMaxHp, "Chessman0's max hp should be reverted");
    }

    /// <summary>
    /// Mixes the timed and the lasting bonus on a 4/4 unit, with both added before a single wait.
    /// Together they give 7/7. After the turn passes only the one-turn +1 should be gone, leaving
    /// 6/6.
    /// </summary>
    private IEnumerator testHpUpOneTurnWithExtraHp()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2),
        };

        float amountOfHpUpOneTurn = 1;
        float amountOfExtraHp = 2;

        var startData = new DungeonChessmanStartData[points.Length];

        startData[0] = new DungeonChessmanStartData(
            "0", 
            points[0], 
            DCPlayer.Camp.Hero);

        startData[0].customize = chessmanData(1, 4, 4).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");//draw a hero card

        var c0 = gm.bf.unitController.getChessman(points[0]);

        float oldMaxHp = c0.maxHp;
        float oldHp = c0.hp;

        c0.cm.addCondition(hpUpOneTurnData(amountOfHpUpOneTurn)); 
        c0.cm.addCondition(extraHpData(amountOfExtraHp)); 
        yield return new WaitForSeconds(1);

        test(c0.hp, oldHp+amountOfHpUpOneTurn+amountOfExtraHp, "Chessman0's hp should be increased");
        test(c0.maxHp, oldMaxHp+amountOfHpUpOneTurn+amountOfExtraHp, "Chessman0's max hp should be increased");

        yield return pass("heroIdle");//opponentIdle -> heroIdle

        test(c0.hp, oldHp+amountOfExtraHp, "HpUpOneTurn should be removed");
        test(c0.maxHp, oldMaxHp+amountOfExtraHp, "HpUpOneTurn should be removed");
    }

    /// <summary>
    /// Builds the unit's starting data: power and originalPower get the same value, and id, atlas
    /// and sprite are fixed.
    /// </summary>
    private ChessmanData chessmanData(float power, float hp, float maxHp)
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
    /// Both condition builders use the key "additionMaxHp" and differ only in condition name; the
    /// amount is stored as the string from float.ToString.
    /// </summary>
    private ConditionData extraHpData(float hp)
    {
        var c = new ConditionData();
        c.name = "ExtraHp";
        c.param = new Dictionary<string, string>();
        c.param.Add("additionMaxHp", hp.ToString());

        return c;
    }

    private ConditionData hpUpOneTurnData(float hp)
    {
        var c = new ConditionData();
        c.name = "HpUpOneTurn";
        c.param = new Dictionary<string, string>();
        c.param.Add("additionMaxHp", hp.ToString());

        return c;
    }
}
