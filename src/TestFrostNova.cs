/*
 * Exercises FrostNova and SuperFrostNova, entry effects that give enemy chessmen a battle-order
 * condition found through IModifyBattleOrder. startTest waits for heroIdle and runs six coroutines
 * in sequence, each in its own test case group. Most cases reset the battlefield with dungeon
 * units, load one FrostNova card into the hero hand, record orders, pass heroIdle, play the card
 * on a free square, and then inspect conditions and orders. The super case instead places its
 * carrier in the start data and checks once battle start ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFrostNova : GamePlayTestScript 
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test with enemies around");
        yield return StartCoroutine( testWithEnemiesAround() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test with friends around");
        yield return StartCoroutine( testWithFriendsAround() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test with mascots around");
        yield return StartCoroutine( testWithMascotsAround() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test with no enemy around");
        yield return StartCoroutine( testWithNoEnemyAround() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test with charge");
        yield return StartCoroutine( testWithCharge() );
        endTestCaseGroup();
        
        startTestCaseGroup("Test super frost nova");
        yield return StartCoroutine( testSuperFrostNova() );
        endTestCaseGroup();
    }
    
    /// <summary>
    /// The fourth point is the empty square the card is played on, so only three start entries
    /// exist. The enemies start at orders 0, 1 and 2. After the nova each should hold one order
    /// condition and move back to 1, 2 and 3, with the played unit at order 0.
    /// </summary>
    private IEnumerator testWithEnemiesAround()
    {
        Vector3 []points = { 
            new Vector3(1, 2), 
            new Vector3(3, 2), 
            new Vector3(4, 2),
            new Vector3(2, 2) 
        };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[3];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2, 4, 4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(2, 4, 4).toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( frostNovaChessmanData(2, 4, 4) );
        resetHeroHand(hand);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        // Orders are read before the pass and the play, so they capture the setup ordering the
        // later checks compare against.
        int oldOrder1 = c1.order;
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        int oldOrder2 = c2.order;
        Chessman c3 = gm.bf.unitController.getChessman(points[2]);
        int oldOrder3 = c3.order;

        yield return pass("heroIdle");
        
        yield return playHandChessmanOn(0, points[3]);

        Chessman c4 = gm.bf.unitController.getChessman(points[3]);
        List<IModifyBattleOrder> c1Conditions = c1.cm.getConditions<IModifyBattleOrder>();
        List<IModifyBattleOrder> c2Conditions = c2.cm.getConditions<IModifyBattleOrder>();
        List<IModifyBattleOrder> c3Conditions = c3.cm.getConditions<IModifyBattleOrder>();
        test(c1Conditions != null && c1Conditions.Count == 1, true, "Chessman 1 should be tardy");
        test(c2Conditions != null && c2Conditions.Count == 1, true, "Chessman 2 should be tardy");
        test(c3Conditions != null && c3Conditions.Count == 1, true, "Chessman 3 should be tardy");
        test(c1.order == 1 && oldOrder1 == 0, true, "Chessman 1's order should be late");
        test(c2.order == 2 && oldOrder2 == 1, true, "Chessman 2's order should be late");
        test(c3.order == 3 && oldOrder3 == 2, true, "Chessman 3's order should be late");
        test(c4.order, 0, "Chessman 4's order should be the second");
    }
    
    /// <summary>
    /// Hero-camp units next to the played card must not gain the condition; the check expects
    /// getConditions to return null, not an empty list, when nothing matches.
    /// </summary>
    private IEnumerator testWithFriendsAround()
    {
        Vector3 []points = { 
            new Vector3(1, 2), 
            new Vector3(3, 2),
            new Vector3(2, 2) 
        };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2, 4, 4).toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( frostNovaChessmanData(2, 4, 4) );
        resetHeroHand(hand);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

		yield return pass("heroIdle");
        
        yield return playHandChessmanOn(0, points[2]);

        List<IModifyBattleOrder> c1Conditions = c1.cm.getConditions<IModifyBattleOrder>();
        List<IModifyBattleOrder> c2Conditions = c2.cm.getConditions<IModifyBattleOrder>();
        test(c1Conditions, null, "Chessman 1 shouldn't be added tardy");
        test(c2Conditions, null, "Chessman 2 shouldn't be added tardy");
    }
    
    /// <summary>
    /// Mascots are dungeon-camp units but are still expected to be skipped, again checked as a null
    /// result.
    /// </summary>
    private IEnumerator testWithMascotsAround()
    {
        Vector3 []points = { 
            new Vector3(1, 2), 
            new Vector3(3, 2),
            new Vector3(2, 2) 
        };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( frostNovaChessmanData(2, 4, 4) );
        resetHeroHand(hand);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

		yield return pass("heroIdle");
        
        yield return playHandChessmanOn(0, points[2]);

        List<IModifyBattleOrder> c1Conditions = c1.cm.getConditions<IModifyBattleOrder>();
        List<IModifyBattleOrder> c2Conditions = c2.cm.getConditions<IModifyBattleOrder>();
        test(c1Conditions, null, "Mascot 1 shouldn't be added tardy");
        test(c2Conditions, null, "Mascot 2 shouldn't be added tardy");
    }
    
    private IEnumerator testWithNoEnemyAround()
    {
        // Five dungeon units fill row y = 0 from x = 0 to 4 and the card goes to (2,2), so none of
        // them is next to the play square; each is still expected to gain an order condition.
        Vector3 []points = {
            new Vector3(0, 0), 
            new Vector3(1, 0), 
            new Vector3(2, 0), 
            new Vector3(3, 0), 
            new Vector3(4, 0), 
            new Vector3(2, 2)
        };
        // One entry fewer than points, since the last point is the play target.
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[points.Length - 1];
        for (int i = 0; i < startData.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(2, 4, 4).toJson();
        }
        resetBattlefield(startData);

        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( frostNovaChessmanData(2, 4, 4) );
        resetHeroHand(hand);
		
		yield return pass("heroIdle");
        
        yield return playHandChessmanOn(0, points[points.Length - 1]);
        
        int conditionCount = 0;
        List<IModifyBattleOrder> conditions = null;
        // Counts chessmen holding at least one order condition; the expected total is 5, one per
        // start entry.
        for (int i = 0; i < startData.Length; i++) {
            conditions = gm.bf.unitController.getChessman(points[i]).cm.getConditions<IModifyBattleOrder>();
            if (conditions != null && conditions.Count > 0) {
                conditionCount ++;
            }
        }
        test(conditionCount, startData.Length, "FrostNove should apply to remote enemies too");
    }
    
    private IEnumerator testWithCharge()
    {
        // The enemy at (3,2) starts with FirstAttack at order 0, ahead of the plain enemy at order
        // 1. After the nova both gain an order condition, the plain one stays at 1, the
        // FirstAttack unit drops to 2, and the played unit takes order 0.
        Vector3 []points = { 
            new Vector3(0, 2), 
            new Vector3(3, 2),
            new Vector3(2, 2) 
        };
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = firstAttackChessmanData().toJson();
        resetBattlefield(startData);
        
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add( frostNovaChessmanData(2, 4, 4) );
        resetHeroHand(hand);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        int oldOrder1 = c1.order;
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        int oldOrder2 = c2.order;

		yield return pass("heroIdle");
        
        yield return playHandChessmanOn(0, points[2]);

        Chessman c3 = gm.bf.unitController.getChessman(points[2]);
        List<IModifyBattleOrder> c1Conditions = c1.cm.getConditions<IModifyBattleOrder>();
        List<IModifyBattleOrder> c2Conditions = c2.cm.getConditions<IModifyBattleOrder>();
        test(c1Conditions != null && c1Conditions.Count == 1, true, "Chessman 1 should be tardy");
        test(c2Conditions != null && c2Conditions.Count == 1, true, "Chessman 2 should be tardy");
        test(c1.order == 1 && oldOrder1 == 1, true, "Chessman 1's order should be late");
        test(c2.order == 2 && oldOrder2 == 0, true, "Chessman 2's order should be the last");
        test(c3.order, 0, "Chessman 2's order should be the first");
    }
    
    private IEnumerator testSuperFrostNova()
    {
        // Fills a 5 by 5 grid using index x * 5 + y, so (0,0) is index 0, (1,0) is index 5 and
        // (4,4) is index 24.
        Vector3[] points = new Vector3[25];
        for (int x = 0; x < 5; ++x) {
            for (int y = 0; y < 5; ++y) {
                int index = x * 5 + y;
                points[index] = new Vector3(x, y);
            }
        }
        
        DungeonChessmanStartData []startData = new DungeonChessmanStartData[points.Length];
        for (int i = 0; i < startData.Length; ++i) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(2, 4, 4).toJson();
        }
        // Overwrites the dungeon entry at index 24 with the hero SuperFrostNova carrier at (4,4),
        // leaving 24 enemies.
        startData[24] = new DungeonChessmanStartData("0", points[24], DCPlayer.Camp.Hero);
        startData[24].customize = superFrostNovaChessmanData(0, 4, 4).toJson();
        resetBattlefield(startData);
        
        // Checks run once battle start ends rather than after a hand play, because the carrier
        // enters through start data.
        yield return pass("endOfBattleStart");
        
        int conditionCount = 0;
        List<IModifyBattleOrder> conditions = null;
        // Stops before index 24 so the carrier is not counted; every enemy must hold exactly one
        // order condition, for a total of 24.
        for (int i = 0; i < startData.Length - 1; i++) {
            conditions = gm.bf.unitController.getChessman(points[i]).cm.getConditions<IModifyBattleOrder>();
            if (conditions != null && conditions.Count == 1) {
                conditionCount ++;
            }
        }
        test(gm.bf.unitController.getChessman(points[24]).order, 0, "Super Frost Nova should be the first");
        test(conditionCount, startData.Length - 1, "All Enemies on field should be tardy. " + conditionCount);
        
        // After heroIdle is reached and passed again, the enemy at (0,0) must still hold exactly
        // one order condition, so a further one is expected to merge rather than stack.
        yield return waitForState("heroIdle");
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessman(points[0]).cm.getConditions<IModifyBattleOrder>().Count, 1, "Should merge LateAttack");
    }
    
    /// <summary>
    /// Plain unit with power copied into originalPower and hp and maxHp set separately; every call
    /// here passes hp equal to maxHp, so it starts at full health.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = power;
        cd.hp    = hp;
        cd.maxHp = maxHp;
        cd.components = new ChessmanComponentData[1];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        return cd;
    }
    
    /// <summary>
    /// Unit that runs FrostNova on DidEnterBattlefield, after its MoveToBattlefield action
    /// component.
    /// </summary>
    private ChessmanData frostNovaChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = power;
        cd.hp    = hp;
        cd.maxHp = maxHp;
        cd.components = new ChessmanComponentData[2];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.components[1] = new ChessmanComponentData();
        cd.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cd.components[1].name = "FrostNova";
        return cd;
    }
    
    /// <summary>
    /// Same layout with SuperFrostNova as the entry trigger; the super case builds it with power 0.
    /// </summary>
    private ChessmanData superFrostNovaChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = power;
        cd.hp    = hp;
        cd.maxHp = maxHp;
        cd.components = new ChessmanComponentData[2];
        cd.components[0] = new ChessmanComponentData();
        cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
        cd.components[0].name = "MoveToBattlefield";
        cd.components[1] = new ChessmanComponentData();
        cd.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        cd.components[1].name = "SuperFrostNova";
        return cd;
    }
    
    /// <summary>
    /// Power 0, hp 99, no components; only the Mascot condition sets it apart.
    /// </summary>
    private ChessmanData mascotChessmanData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = cd.maxHp = 99;
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "Mascot";
        return cd;
    }

    /// <summary>
    /// Unit with power 2, hp 4, no components and a starting FirstAttack condition, used to see how
    /// FrostNova reorders a first-attack unit.
    /// </summary>
    private ChessmanData firstAttackChessmanData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;        
        cd.atlas    = "chessman atlas 0";
        cd.sprite   = "chessman 0";
        cd.power = cd.originalPower = 2;
        cd.hp = cd.maxHp = 4;
        cd.conditions = new ConditionData[1];
        cd.conditions[0] = new ConditionData();
        cd.conditions[0].name = "FirstAttack";
        return cd;
    }
}
