/*
 * Exercises the leader skill that sends a summoned unit onto the battlefield, and checks what
 * happens when that unit leaves or the battle ends. startTest waits for "heroIdle" and then runs
 * each coroutine in turn inside named test-case groups, so each case starts after the previous
 * one's battle has settled. Each case resets the battlefield and the hero hand, then gives leader
 * 0 the skill component built by getRushData or getFirstRushData. It fires that skill with
 * useLeaderSkillOn, usually lets the turn finish with pass("heroIdle"), and asserts on
 * battlefield, leader, castle or order state. getHandData and getTestLeaderData supply the
 * chessman data that the cases share.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestRushToBattlefield : GamePlayTestScript
{
    #region implemented abstract members of GamePlayTestScript

    public TestRushToBattlefield()
    {
    }

    public override IEnumerator startTest ()
    {
        // Every case below calls hero-side helpers, so the sequence only starts once the game has
        // reached the hero's idle state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test rush to battlefield");
        // Each case is run with yield return StartCoroutine, so the cases finish one after another
        // and never overlap on the shared gm state.
        yield return StartCoroutine(testRush1());
        yield return StartCoroutine(testRush2());
        endTestCaseGroup();

        startTestCaseGroup("Test return to leader position");
        yield return StartCoroutine(testReturn1());
        yield return StartCoroutine(testReturn2());
        yield return StartCoroutine(testReturn3());
        yield return StartCoroutine(testReturn4());
        endTestCaseGroup();
        
        startTestCaseGroup("Test camp hp");
        yield return StartCoroutine(testCampHP1());
        yield return StartCoroutine(testCampHP2());
        endTestCaseGroup();

        startTestCaseGroup("Test battle order");
        yield return StartCoroutine(testBattleOrder1());
        yield return StartCoroutine(testBattleOrder2());
        endTestCaseGroup();

        startTestCaseGroup("Test dispell");
        yield return StartCoroutine(testDispell());
        endTestCaseGroup();

        startTestCaseGroup("Test castle animation");
        // The same castle scenario runs once with the castle's occupant in the Dungeon camp and
        // once in the Hero camp.
        yield return StartCoroutine(testCastleAnimation(DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testCastleAnimation(DCPlayer.Camp.Hero));
        endTestCaseGroup();
    }
    #endregion


    /// <summary>
    /// Fires the plain rush skill, with no return components and no effect, on the origin, and
    /// expects exactly one chessman under the ImmuneLeaderSkill filter. This case does not reset
    /// the battlefield, so it runs on whatever board the game reached at "heroIdle".
    /// </summary>
    protected IEnumerator testRush1 ()
    {
        Vector3 targetPoint = Vector3.zero;

        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};

        resetHeroHand(handData, leaderDataList);

        gm.hero.leader[0].addComponent(getRushData(), null);

        yield return useLeaderSkillOn(0, targetPoint, 0);

        // No pass("heroIdle") comes before this check, so the count is read straight after the
        // skill resolves.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "Leader should rush to battlefield"); 
    }

    /// <summary>
    /// Same as testRush1, but on an empty battlefield and with the effect key "smack" added to the
    /// skill's param JSON.
    /// </summary>
    protected IEnumerator testRush2 ()
    {
        resetBattlefield(null);

        Vector3 targetPoint = Vector3.zero;
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getRushData(false, false, "smack"), null);
        
        yield return useLeaderSkillOn(0, targetPoint, 0);
        
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "Leader should rush to battlefield"); 
    }

    /// <summary>
    /// Two Dungeon units stand at (1,0,0) and (0,1,0). The leader rushes to the origin with only
    /// the leave-battlefield return component, and once the turn ends it is expected to be back in
    /// its leader position.
    /// </summary>
    protected IEnumerator testReturn1 ()
    {
        Vector3[] points = new Vector3[]{new Vector3(1,0,0), new Vector3(0,1,0), new Vector3(0,0,0)};
        DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[2];
        startPoints[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
        startPoints[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startPoints[1].customize = getHandData("MoveToBattlefield").toJson();
        

        resetBattlefield(startPoints);
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getRushData(true, false), null);
        
        yield return useLeaderSkillOn(0, points[2], 0);
        // pass("heroIdle") lets the turn and its combat run out before the assertion; the return
        // is only checked after that.
        yield return pass("heroIdle");

        test(gm.hero.leader[0].inBattle, true, "Leader should return to its position"); 

        yield return null;
    }

    /// <summary>
    /// One Dungeon unit at (1,0,0) faces the rushed unit at the origin, which carries only the
    /// battle-end return component. After the battle the rushed unit should be gone, and the leader
    /// should be back and have regained SP.
    /// </summary>
    protected IEnumerator testReturn2 ()
    {
        Vector3[] points = new Vector3[]{new Vector3(1,0,0), new Vector3(0,0,0)};
        DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[1];
        startPoints[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
        
        resetBattlefield(startPoints);
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getRushData(false, true), null);
        
        yield return useLeaderSkillOn(0, points[1], 0);

        // c1 is the Dungeon unit and c2 is the rushed unit. Both are read before the turn ends,
        // because c2 leaves the battlefield during pass.
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        Chessman leader = gm.hero.leader[0];
        // remainHp is the rushed unit's hp after one hit from c1, taken as its maxHp minus c1's
        // power. For example, if c2.maxHp were 4 and c1.power 2, remainHp would be 2.
        float remainHp = c2.maxHp - c1.power;

        yield return pass("heroIdle");

        test(leader.inBattle, true, "Leader should return to its position");
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "There should be only one chessman on battlefield");
        // Expected SP is maxSP (6) minus the 3 actionSP the skill costs, plus remainHp, plus 1.
        // With the remainHp of 2 from the example above, that is 6 - 3 + 2 + 1 = 6.
        test(leader.sp, leader.maxSP - 3 + remainHp + 1, "Leader should recover SP");

        yield return null;
    }

    /// <summary>
    /// Same setup as testReturn1, with two Dungeon units, but the rushed unit carries both return
    /// components. The test expects the leader back, both enemies still standing, and no SP
    /// regained beyond the extra 1.
    /// </summary>
    protected IEnumerator testReturn3 ()
    {
        Vector3[] points = new Vector3[]{new Vector3(1,0,0), new Vector3(0,1,0), new Vector3(0,0,0)};
        DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[2];
        startPoints[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
        startPoints[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startPoints[1].customize = getHandData("MoveToBattlefield").toJson();
        
        
        resetBattlefield(startPoints);
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getRushData(true, true), null);
        
        yield return useLeaderSkillOn(0, points[2], 0);
        Chessman leader = gm.hero.leader[0];

        yield return pass("heroIdle");
        
        test(leader.inBattle, true, "Leader should return to its position");
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "There should be two chessman on battlefield");
        // Here the expected SP lacks the remainHp term that testReturn2 adds, so only maxSP - 3 +
        // 1 = 4 should remain.
        test(leader.sp, leader.maxSP - 3 + 1, "Leader should not recover SP");
        
        yield return null;
    }

    /// <summary>
    /// Sacrifices the rushed unit with a SacrificeAndMoveToBattlefield card played on the same
    /// point. This checks that removing the unit by sacrifice also sends the leader back.
    /// </summary>
    protected IEnumerator testReturn4 ()
    {
        resetBattlefield(null);
        // The two-argument Vector3 constructor leaves z at 0, so the target point is (2,2,0).
        Vector3 point = new Vector3(2, 2);

        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("SacrificeAndMoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getRushData(true, false), null);

        // The turn is passed before the skill is used, so the rush happens at the start of a fresh
        // hero turn.
        yield return pass("heroIdle");
        
        yield return useLeaderSkillOn(0, point, 0);

        // While its summoned unit is on the battlefield, the leader is expected to be out of its
        // leader position.
        test(gm.hero.leader[0].inBattle, false, "Leader should leave his position");

        // The hand card's first IChessmanAction component is cast to
        // SacrificeAndMoveToBattlefield. The rushed unit at the target point is then registered as
        // the oblation, and getSacrificeList passes it on to the play.
        SacrificeAndMoveToBattlefield sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
        sacrifice.addOblation(gm.bf.unitController.getChessman(point));

        yield return playHandChessmanOn(0, point, 0, sacrifice.getSacrificeList());

        // After the sacrifice, the played hand unit should be the only chessman left, and the
        // leader should be back in its position.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "There should be only one Chessman in the battlefield");
        test(gm.hero.leader[0].inBattle, true, "Leader should return to his position");
    }

    /// <summary>
    /// Places one castle at the origin and rushes a unit onto it with both return components. After
    /// the battle the castle is expected to have no occupant, that is, takenBy is null.
    /// </summary>
    protected IEnumerator testCampHP1 ()
    {
        Vector3 point = Vector3.zero;
        resetBattlefield(null);
        // clearCastles runs first, so the castle added below is the only one, and getCastles()[0]
        // in the assertion refers to it.
        gm.bf.castleController.clearCastles();
        GamePlayCastle castle = gm.prefabCenter.createCastle();
        // The castle is positioned by hand with the same point given to tryAddCastle, so its
        // transform matches the cell it is registered on.
        castle.init(10f, -10f, 10f, -10f, GamePlayCastle.Style.Castle1, point);
        gm.bf.castleController.tryAddCastle(castle, point);
        castle.transform.localPosition = gm.bf.pointToLocalPosition(point, 0);
        castle.transform.localScale = Vector3.one;
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        gm.hero.leader[0].addComponent(getRushData(true, true), null);
        
        yield return useLeaderSkillOn(0, point, 0);
        yield return pass("heroIdle");

        test(gm.bf.castleController.getCastles()[0].takenBy, null, "Should release castle");
    }

    /// <summary>
    /// Same castle check as testCampHP1, but with Dungeon units at (1,0,0) and (0,1,0) next to the
    /// castle, so that combat happens while the unit stands on it.
    /// </summary>
    protected IEnumerator testCampHP2 ()
    {
        Vector3[] points = new Vector3[]{new Vector3(0,0,0), new Vector3(1,0,0), new Vector3(0,1,0)};
        DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[2];
        startPoints[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
        startPoints[1] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startPoints[1].customize = getHandData("MoveToBattlefield").toJson();
        
        
        resetBattlefield(startPoints);
        gm.bf.castleController.clearCastles();
        GamePlayCastle castle = gm.prefabCenter.createCastle();
        castle.init(10f, -10f, 10f, -10f, GamePlayCastle.Style.Castle1, points[0]);
        gm.bf.castleController.tryAddCastle(castle, points[0]);
        castle.transform.localPosition = gm.bf.pointToLocalPosition(points[0], 0);
        castle.transform.localScale = Vector3.one;
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        gm.hero.leader[0].addComponent(getRushData(true, true), null);
        
        yield return useLeaderSkillOn(0, points[0], 0);
        yield return pass("heroIdle");
        
        test(gm.bf.castleController.getCastles()[0].takenBy, null, "Should release castle");
    }

    /// <summary>
    /// Two Hero-camp units stand at (1,2) and (2,2), and the rushed unit lands at (3,2) with the
    /// FirstAttack condition from getFirstRushData. c2 is also given FirstAttack by hand. The test
    /// expects c2 to keep order 0, and c1 to sit at 2 right after the rush and drop to 1 once the
    /// turn ends.
    /// </summary>
    protected IEnumerator testBattleOrder1 ()
    {
        Vector3[] points = new Vector3[]{new Vector3(1,2), new Vector3(2, 2), new Vector3(3,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = getHandData("MoveToBattlefield").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = getHandData("MoveToBattlefield").toJson();
        
        resetBattlefield(startData);

        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);

        gm.hero.leader[0].addComponent(getFirstRushData(), null);

        ConditionData firstAttackData = new ConditionData();
        firstAttackData.name = "FirstAttack";
        
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        // Only c2 gets FirstAttack by hand, which is what separates its expected order from c1's.
        c2.cm.addCondition(firstAttackData, null);

        yield return useLeaderSkillOn(0, points[2], 0);
        test(c2.order, 0, "Order of c2 should be 0 ");
        test(c1.order, 2, "Order of c1 should be 2 ");

        yield return pass("heroIdle");
        test(c2.order, 0, "Order of c2 should be 0 ");
        test(c1.order, 1, "Order of c1 should be 1 ");
    }

    /// <summary>
    /// Same as testBattleOrder1, with both units in the Dungeon camp instead of the Hero camp. The
    /// expected orders are the same.
    /// </summary>
    protected IEnumerator testBattleOrder2 ()
    {
        Vector3[] points = new Vector3[]{new Vector3(1,2), new Vector3(2, 2), new Vector3(3,2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = getHandData("MoveToBattlefield").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = getHandData("MoveToBattlefield").toJson();
        
        resetBattlefield(startData);
        
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getFirstRushData(), null);
        
        ConditionData firstAttackData = new ConditionData();
        firstAttackData.name = "FirstAttack";
        
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        c2.cm.addCondition(firstAttackData, null);
        
        yield return useLeaderSkillOn(0, points[2], 0);
        test(c2.order, 0, "Order of c2 should be 0 ");
        test(c1.order, 2, "Order of c1 should be 2 ");
        
        yield return pass("heroIdle");
        test(c2.order, 0, "Order of c2 should be 0 ");
        test(c1.order, 1, "Order of c1 should be 1 ");
    }

    /// <summary>
    /// Rushes to the origin, then strips the rushed unit of every component and condition. Even so,
    /// the test expects the unit to be gone from the battlefield once the turn ends.
    /// </summary>
    IEnumerator testDispell ()
    {
        resetBattlefield(null);
        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};

        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getFirstRushData(), null);
        
        yield return useLeaderSkillOn(0, Vector3.zero, 0);
        // The All filter is used here, so the count covers every non-empty point and not only the
        // ImmuneLeaderSkill-filtered chessmen.
        test(gm.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.All).Count, 1, "Leader should be in battlefield");
        Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
        // Both clears are called with false; the test relies only on the unit being left with no
        // components or conditions.
        c.clearComponents(false);
        c.cm.clearConditions(false);

        yield return pass("heroIdle");
        test(gm.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.All).Count, 0, "Leader should return");
    }

    /// <summary>
    /// Puts a unit of the given camp on a castle at the origin and rushes to (1,0,0) next to it. It
    /// makes no assertion; it only drives the skill and the turn through to "heroIdle".
    /// </summary>
    IEnumerator testCastleAnimation (DCPlayer.Camp camp)
    {
        Vector3[] points = new Vector3[]{new Vector3(0,0,0), new Vector3(1,0,0)};
        DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[1];
        startPoints[0] = new DungeonChessmanStartData("0", points[0], camp);
        startPoints[0].customize = getHandData("MoveToBattlefield").toJson();
        
        resetBattlefield(startPoints);
        createCastle(points[0], 10, 10);

        ChessmanData leaderData = getTestLeaderData(6.0f, 6.0f);
        List<ChessmanData> handData = new List<ChessmanData>(){getHandData("MoveToBattlefield")};
        List<ChessmanData> leaderDataList = new List<ChessmanData>(){leaderData};
        
        resetHeroHand(handData, leaderDataList);
        
        gm.hero.leader[0].addComponent(getRushData(true, true), null);
        
        yield return useLeaderSkillOn(0, points[1], 0);
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Shorthand for a rush with no return components and no effect, for which the skill's id value
    /// is "1".
    /// </summary>
    public ChessmanComponentData getRushData ()
    {
        return getRushData(false, false, null);
    }

    /// <summary>
    /// Builds an ActionOnPoint component named ImpRushToBattlefield with actionSP 3. Its "id" value
    /// is componentsJson, which holds a second JSON object listing the return components the flags
    /// select. The inner JSON is written with backslash-escaped quotes, so it survives as a string
    /// value inside the outer param JSON. The effect key is added only when effect is not null.
    /// </summary>
    public ChessmanComponentData getRushData (bool returnOnDie, bool returnOnBattleEnd, string effect = null)
    {
        ChessmanComponentData fireball = new ChessmanComponentData();

        string componentsJson = null;
        // Both flags together give both components. The BattleEnd component also receives
        // maxRecoverSP "3" as a parameter.
        if (returnOnDie && returnOnBattleEnd)
        {
             componentsJson =  "{\\\"id\\\": \\\"1\\\", \\\"components\\\": " +
                "[{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\" }, " +
                    "{ \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\", \\\"param\\\" : { \\\"maxRecoverSP\\\" : \\\"3\\\" }}]}";
        }
        else if (returnOnDie)
        {
            componentsJson =  "{\\\"id\\\": \\\"1\\\", \\\"components\\\": " +
                "[{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\" }]}";
        }
        else if (returnOnBattleEnd)
        {
            componentsJson =  "{\\\"id\\\": \\\"1\\\", \\\"components\\\": " +
                "[{ \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\", \\\"param\\\" : { \\\"maxRecoverSP\\\": \\\"3\\\" }}]}";
        }
        else
        {
            // With neither flag set, id is just "1", with no component list.
            componentsJson = "1";
        }

        fireball.type = ChessmanComponent.Type.ChessmanAction;
        fireball.name = "ActionOnPoint";
        fireball.param = new Dictionary<string, string>();
        fireball.param["name"] = "ImpRushToBattlefield";

        if (effect == null)
        {
            fireball.param["param"] = "{\"actionSP\": \"3\", \"iconSprite\": \"action_fireball\", \"id\": \"" + componentsJson + "\"}";
        }
        else
        {
            fireball.param["param"] = "{\"actionSP\": \"3\", \"iconSprite\": \"action_fireball\", \"id\": \"" + componentsJson + "\", \"effect\": \"" + effect + "\"}";
        }
        
        return fireball;
    }

    /// <summary>
    /// Like getRushData(true, true) but without maxRecoverSP. It also sets hp and maxHp to 2 and
    /// gives the summoned unit the FirstAttack condition, which the battle-order and dispell cases
    /// depend on.
    /// </summary>
    public ChessmanComponentData getFirstRushData ()
    {
        ChessmanComponentData fireball = new ChessmanComponentData();
        
        string componentsJson = null;
        componentsJson =  "{\\\"id\\\": \\\"1\\\", \\\"hp\\\":\\\"2\\\", \\\"maxHp\\\":\\\"2\\\", \\\"components\\\": " +
            "[{ \\\"type\\\" : \\\"LeaveBattlefield\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnLeave\\\"}, " +
            "{ \\\"type\\\" : \\\"BattleEnd\\\", \\\"name\\\" : \\\"ReturnLeaderPositionOnBattleEnd\\\"}], " +
            "\\\"conditions\\\" : [{\\\"name\\\" : \\\"FirstAttack\\\"} ]}";

        fireball.type = ChessmanComponent.Type.ChessmanAction;
        fireball.name = "ActionOnPoint";
        fireball.param = new Dictionary<string, string>();
        fireball.param["name"] = "ImpRushToBattlefield";
        fireball.param["param"] = "{\"actionSP\": \"3\", \"iconSprite\": \"action_fireball\", \"id\": \"" + componentsJson + "\"}";
        
        return fireball;
    }

    /// <summary>
    /// Builds a hand unit with power 2 and hp 4. Its components are the named action and an
    /// AttackNearOne combat component. The case setups also serialise it with toJson and use it as
    /// the customize data for units placed on the battlefield.
    /// </summary>
    public ChessmanData getHandData (string actionName = "MoveToBattlefield")
    {
        ChessmanData chessmanData = new ChessmanData();
        chessmanData.id = "0";
        chessmanData.type = Chessman.ChessmanType.Unit;
        chessmanData.atlas = "chessman atlas 0";
        chessmanData.sprite = "chessman 0";
        chessmanData.power = chessmanData.originalPower = 2;
        chessmanData.hp = chessmanData.maxHp = 4;
        chessmanData.components = new ChessmanComponentData[2];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = actionName;
        chessmanData.components[1] = new ChessmanComponentData();
        chessmanData.components[1].type = ChessmanComponent.Type.UnitCombat;
        chessmanData.components[1].name = "AttackNearOne";
        
        return chessmanData;
    }
    
    /// <summary>
    /// Builds a leader with the given sp and maxSp and a GenerateSP component at stage start. The
    /// id and power fields are left at their defaults; each case adds its skill component
    /// afterwards with addComponent.
    /// </summary>
    public ChessmanData getTestLeaderData (float sp, float maxSp)
    {
        ChessmanData leaderData = new ChessmanData();
        leaderData.type = Chessman.ChessmanType.Leader;
        leaderData.atlas = "chessman atlas 0";
        leaderData.sprite = "head hero warrior";
        leaderData.type = Chessman.ChessmanType.Leader;
        leaderData.sp = sp;
        leaderData.maxSp = maxSp;
        leaderData.components = new ChessmanComponentData[1];
        leaderData.components[0] = new ChessmanComponentData();
        leaderData.components[0].type = ChessmanComponent.Type.StageStart;
        leaderData.components[0].name = "GenerateSP";

        return leaderData;
    }
}
