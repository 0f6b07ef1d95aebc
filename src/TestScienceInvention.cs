/*
 * Checks a battle-start unit component that takes a list of capabilities and gives its own unit
 * one matching one-turn condition. Each scenario rebuilds the battlefield with a unit carrying
 * that component and a JSON capability list, then advances to endOfBattleStart. It then inspects
 * the conditions the unit gained. When several capabilities are listed, the assertions accept any
 * one of them. They then branch on whichever condition is actually present, checking its type and,
 * for capabilities with a param, the stat change it produced. Other scenarios cover units that
 * must not be affected: a plain friend, an enemy, a mascot, and a dispelled inventor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestScienceInvention : GamePlayTestScript
{
    public TestScienceInvention() : base()
    {
    }

    /// <summary>
    /// Runs the field-wide check and the dispel check first, then the five capability-data variants
    /// in one group. Every scenario ends by waiting for heroIdle, so the next one starts from the
    /// same state.
    /// </summary>
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        
        startTestCaseGroup("Test with all units on field");
        yield return StartCoroutine(testWithAllUnitsOnField());
        endTestCaseGroup();
        
        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();
        
        startTestCaseGroup("Test capabilities data");
        yield return StartCoroutine(testCapabilitiesData1());
        yield return StartCoroutine(testCapabilitiesData2());
        yield return StartCoroutine(testCapabilitiesData3());
        yield return StartCoroutine(testCapabilitiesData4());
        yield return StartCoroutine(testCapabilitiesData5());
        endTestCaseGroup();
    }

    //units on the field
    //0 - science invention chessman
    //1 - normal chessman
    //2 - enemy
    //3 - mascot
    //chessmen which have special condition: 0
    //mascot should not have special condition
    private IEnumerator testWithAllUnitsOnField()
    {
        // Places one unit in each corner: the inventor at (0,0), a plain hero unit at (0,4), an
        // enemy at (4,0) and a mascot at (4,4). Only the inventor should gain a condition.
        Vector3[] points = new Vector3[]{
            new Vector3(0, 0),
            new Vector3(0, 4),
            new Vector3(4, 0),
            new Vector3(4, 4),
        };
        // The capability list is a JSON array of strings, and each string is itself a JSON object
        // with a name. Here the two entries decoded are {"name" : "DualStrikeOneTurn"} and
        // {"name": "DefenseOneTurn"}.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();

        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(0, 4, 4).toJson();

        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(0, 4, 4).toJson();

        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = mascotData().toJson();

        resetBattlefield(startData);
        
        // The chessmen are looked up right after the battlefield reset, before the battle-start
        // phase runs. The references held here are the ones whose conditions are inspected
        // afterwards.
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);

        yield return pass("endOfBattleStart");
        
        // Passes if the inventor has exactly one ICanCombatAgain condition or exactly one
        // ILateModifyDamage condition. Either of the two listed capabilities satisfies it.
        // getConditions is checked for null before Count, because these checks use null to mean
        // none of that kind.
        test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
            c0.cm.getConditions<ILateModifyDamage>() != null && c0.cm.getConditions<ILateModifyDamage>().Count == 1, true, "Chessman 0 should be added one of the 2 conditions");
            
        // Both lookups must return null for the plain friend. The same form is repeated for the
        // enemy and the mascot.
        test(c1.cm.getConditions<ICanCombatAgain>() == null && c1.cm.getConditions<ILateModifyDamage>() == null, 
            true, "Chessman 1 shouldn't be added one of the 2 conditions");

        test(c2.cm.getConditions<ICanCombatAgain>() == null && c2.cm.getConditions<ILateModifyDamage>() == null, 
            true, "Chessman 2 shouldn't be added one of the 2 conditions");
        
        test(c3.cm.getConditions<ICanCombatAgain>() == null && c3.cm.getConditions<ILateModifyDamage>() == null, 
            true, "Mascot shouldn't be added one of the 2 conditions");

        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Places the inventor alone at (0,0) and gives the hero a leader whose skill dispels a point.
    /// The skill is used on the inventor before the battle-start phase is passed, so the component
    /// should add nothing.
    /// </summary>
    private IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(0, 0),
        };
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"DefenseOneTurn\\\"}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        
        resetBattlefield(startData);
        
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(dispelLeaderData());
        // A null card list is passed because this scenario needs only the leader, not any hand
        // cards.
        resetHeroHand(null, leaders);
        
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // The dispel has to land before pass("endOfBattleStart"). If the order were swapped, the
        // capability would already have been applied when the dispel arrives.
        yield return useLeaderSkillOn(0, points[0]);
        
        yield return pass("endOfBattleStart");
        
        test(c0.cm.getConditions<ICanCombatAgain>() == null && c0.cm.getConditions<ILateModifyDamage>() == null, 
            true, "Chessman 0 shouldn't be added one of the 2 conditions");

        yield return waitForState("heroIdle");
    }
    
    //when only one capability added
    private IEnumerator testCapabilitiesData1()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };
        // A single capability leaves no choice, so the exact condition type can be asserted
        // without branching.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("endOfBattleStart");
        
        test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1, 
            true, "Chessman 0 should be added the condition");

        // Index 0 is safe here only when the previous check passed. If no condition was added,
        // getConditions returns a null or empty result and this line fails with an exception
        // rather than a test message.
        test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");

        yield return waitForState("heroIdle");
    }

    //when two capabilities added
    private IEnumerator testCapabilitiesData2()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };
        // PowerUpOneTurn is listed without a param, so only the condition's type is checked, not a
        // power change.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\"}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();

        resetBattlefield(startData);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return pass("endOfBattleStart");
        
        test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
            c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1, true, "Chessman 0 should be added one of the 2 conditions");

        // The branch follows whichever condition was actually added. If both were somehow present,
        // the ICanCombatAgain branch wins because it is tested first.
        if(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)
        {
            test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
        }
        else if(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
        }

        yield return waitForState("heroIdle");
    }

    //when one capability added with param
    private IEnumerator testCapabilitiesData3()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };
        float additionPower = 5;
        // The param values are nested inside the capability string as text. With additionPower 5
        // the element reads {"name": "PowerUpOneTurn", "param": {"additionPower": "5"}}.
        string capabilities = "[\"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" +
            additionPower.ToString() + "\\\"}}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        
        resetBattlefield(startData);
        
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // Power is read after the reset but before the battle-start phase, so the difference
        // afterwards is only what the capability added.
        float oldPower = c0.power;

        yield return pass("endOfBattleStart");
        
        test(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1, 
            true, "Chessman 0 should be added the condition");

        test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
        
        // The unit starts at power 0, so with additionPower 5 the expected power is 0 + 5 = 5.
        test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");

        yield return waitForState("heroIdle");
    }
    
    //when two capabilities added with params
    private IEnumerator testCapabilitiesData4()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };
        float additionPower = 5;
        float additionMaxHp = 5;
        // Two capabilities with params are joined with ", " inside the outer array. The second
        // one, HpUpOneTurn, carries additionMaxHp instead of additionPower.
        string capabilities = "[\"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" +
            additionPower.ToString() + "\\\"}}\", " +
            "\"{\\\"name\\\": \\\"HpUpOneTurn\\\", \\\"param\\\": {\\\"additionMaxHp\\\": \\\"" +
            additionMaxHp.ToString() + "\\\"}}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        
        resetBattlefield(startData);
        
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // All three stats are captured before the phase runs, because either branch below may be
        // the one that applies.
        float oldPower = c0.power;
        float oldMaxHp = c0.maxHp;
        float oldHp = c0.hp;

        yield return pass("endOfBattleStart");
        
        test(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1 ||
            c0.cm.getConditions<IModifyMaxHp>() != null && c0.cm.getConditions<IModifyMaxHp>().Count == 1, true,
            "Chessman 0 should be added one of the 2 conditions");
            
        // Checks only the branch that matches the condition found. The power assertion applies to
        // PowerUpOneTurn and the hp assertions apply to HpUpOneTurn.
        if(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
            test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");
        }
        else if(c0.cm.getConditions<IModifyMaxHp>() != null && c0.cm.getConditions<IModifyMaxHp>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyMaxHp>()[0].GetType(), typeof(HpUpOneTurn), "Chessman 0 is added HpUpOneTurn");
            test(c0.maxHp, oldMaxHp + additionMaxHp, "Chessman 0's max HP should be increased");
            // HpUpOneTurn is expected to raise current hp together with max hp. The unit starts at
            // hp 4 and max hp 4, so with 5 added both should reach 9.
            test(c0.hp, oldHp + additionMaxHp, "Chessman 0's HP should be increased");
        }

        yield return waitForState("heroIdle");
    }
    
    //when capabilities with and without param are mixed
    private IEnumerator testCapabilitiesData5()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2, 2)
        };
        float additionPower = 5;
        // Mixes a capability with no param and one with a param. This shows that entries of both
        // shapes can be read from the same list.
        string capabilities = "[\"{\\\"name\\\" : \\\"DualStrikeOneTurn\\\"}\", \"{\\\"name\\\": \\\"PowerUpOneTurn\\\", \\\"param\\\": {\\\"additionPower\\\": \\\"" +
            additionPower.ToString() + "\\\"}}\"]";
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = scienceInventionChessmanData(0, 4, 4, capabilities).toJson();
        
        resetBattlefield(startData);
        
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        float oldPower = c0.power;

        yield return pass("endOfBattleStart");
        
        test(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1 ||
            c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1, true,
            "Chessman 0 should be added one of the 2 conditions");
            
        // Only the PowerUpOneTurn branch checks a stat change, since DualStrikeOneTurn has no
        // param to measure.
        if(c0.cm.getConditions<ICanCombatAgain>() != null && c0.cm.getConditions<ICanCombatAgain>().Count == 1)
        {
            test(c0.cm.getConditions<ICanCombatAgain>()[0].GetType(), typeof(DualStrikeOneTurn), "Chessman 0 is added DualStrikeOneTurn");
        }
        else if(c0.cm.getConditions<IModifyPower>() != null && c0.cm.getConditions<IModifyPower>().Count == 1)
        {
            test(c0.cm.getConditions<IModifyPower>()[0].GetType(), typeof(PowerUpOneTurn), "Chessman 0 is added PowerUpOneTurn");
            test(c0.power, oldPower + additionPower, "Chessman 0's power should be increased");
        }
        
        yield return waitForState("heroIdle");
    }
    
    /// <summary>
    /// Builds a unit with no components and no conditions. It serves as the plain friend and the
    /// enemy that the inventor's effect must leave alone.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp){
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
    /// Builds a unit whose single component runs at battle start under the name ScienceInvention.
    /// The raw capability JSON is passed through unchanged as its capabilities param.
    /// </summary>
    private ChessmanData scienceInventionChessmanData(float power, float hp, float maxHp, string capabilityData)
    {
        ChessmanData cm = new ChessmanData();
        cm.id = "0";
        cm.type = Chessman.ChessmanType.Unit;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "chessman 0";
        cm.power = cm.originalPower = power;
        cm.hp = hp;
        cm.maxHp = maxHp;
        
        cm.components = new ChessmanComponentData[1];
        cm.components[0] = new ChessmanComponentData();
        cm.components[0].type = ChessmanComponent.Type.BattleStart;
        cm.components[0].name = "ScienceInvention";
        cm.components[0].param = new Dictionary<string, string>();
        cm.components[0].param["capabilities"] = capabilityData;

        return cm;
    }
    
    /// <summary>
    /// Builds a 99-hp unit whose only condition is Mascot. This is used to check that mascots are
    /// excluded from the capability grant.
    /// </summary>
    private ChessmanData mascotData()
    {
        ChessmanData cm = new ChessmanData();
        cm.id = "0";
        cm.type = Chessman.ChessmanType.Unit;
        cm.atlas = "chessman atlas 0";
        cm.sprite = "chessman 0";
        cm.power = cm.originalPower = 0;
        cm.hp = 99;
        cm.maxHp = 99;
        
        cm.conditions = new ConditionData[1];
        cm.conditions[0] = new ConditionData();
        cm.conditions[0].name = "Mascot";

        return cm;
    }

    /// <summary>
    /// Builds a leader with 99 SP and an ActionOnPoint component that runs ImpDispel. The dispel's
    /// settings are given as a nested JSON string with an actionSP of "1", well within the leader's
    /// SP.
    /// </summary>
    private ChessmanData dispelLeaderData()
    {
        ChessmanData ld = new ChessmanData();
        ld.type = Chessman.ChessmanType.Leader;
        ld.atlas = "chessman atlas 0";
        ld.sprite = "head hero mage";
        ld.type = Chessman.ChessmanType.Leader;
        ld.sp = 99;
        ld.maxSp = 99;
        
        ld.components = new ChessmanComponentData[1];
        ld.components[0] = new ChessmanComponentData();
        ld.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ld.components[0].name = "ActionOnPoint";
        ld.components[0].param = new Dictionary<string, string>();
        ld.components[0].param["name"] = "ImpDispel";
        ld.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        
        return ld;
    }
}
