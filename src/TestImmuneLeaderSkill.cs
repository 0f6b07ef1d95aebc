/*
 * Checks how chessmen carrying an "ImmuneLeaderSkill" condition respond to leader skills, unit
 * combat, a clean-up card, repeated conditions and UnitController queries at the Regular filter
 * level. startTest waits for heroIdle, then runs each case coroutine in turn inside named test
 * groups. Each case rebuilds the battlefield from start data whose customize field holds JSON of a
 * ChessmanData built by the helpers at the bottom. It may also reset the hero hand, then drives
 * play (useLeaderSkillOn, pass, playHandChessmanOn) and compares the result with test. Every case
 * coroutine is yielded, so the next one starts only after the previous one has finished.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestImmuneLeaderSkill : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // The first case rebuilds the battlefield only once the game has reached the hero's idle
        // state.
        yield return waitForState("heroIdle");

        // Test leader skill
        startTestCaseGroup(@"Test hero skill");
        yield return StartCoroutine(testHeroSkillWithUnit());
        yield return StartCoroutine(testHeroSkillWithAllField());
        yield return StartCoroutine(testHeroSkillWithSpreading());
        endTestCaseGroup();

        // Test combat
        startTestCaseGroup(@"Test combat");
        yield return StartCoroutine(testCombat());
        endTestCaseGroup();

        // Test clean up
        startTestCaseGroup(@"Test with clean up");
        yield return StartCoroutine(testWithCleanUp());
        endTestCaseGroup();

        // Test merge condition
        startTestCaseGroup(@"Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();

        // Test unitController API
        startTestCaseGroup(@"Test unitController API");
        yield return StartCoroutine(testAPI());
        endTestCaseGroup();
    }

    private IEnumerator testHeroSkillWithUnit()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f) 
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        
        startData[0].customize = immuneLeaderSkillChessmanData(0f, 4f, 4f).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(fireBallLeaderData());
        resetHeroHand(null, heroHand);

        // The fireball leader data has exactly one component, so actions[0] is the ActionOnPoint
        // skill.
        List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        List<Vector3> fireballValidPoints = actions[0].getValidPoints();
        // A null or empty list both count as the immune chessman not being offered as a fireball
        // target.
        test(fireballValidPoints == null || fireballValidPoints.Count == 0, true, @"Chessman shouldn't be the target of hero skill");

        // The chessman is fetched before the skill so its hp can be compared with maxHp
        // afterwards.
        Chessman c = gm.bf.unitController.getChessman(points[0]);
        // The skill is fired at the immune chessman's point even though that point was not listed
        // as valid. The hp check below therefore covers the damage path as well as targeting.
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, c.maxHp, @"Chessman shouldn't be attacked by hero");
    }

    /// <summary>
    /// The fire storm hits the whole field with power 1 to 3. Any hit would drop the immune
    /// chessman below its 4 hp, so hp equal to maxHp means it was skipped.
    /// </summary>
    private IEnumerator testHeroSkillWithAllField()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f) 
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = immuneLeaderSkillChessmanData(0f, 4f, 4f).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(fireStormLeaderData());
        resetHeroHand(null, heroHand);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, c.maxHp, @"Chessman shouldn't be attacked by hero");
    }

    /// <summary>
    /// The skill is aimed at the ordinary dungeon chessman at (2,2), and the immune one sits beside
    /// it at (3,2). The test expects the immune chessman to still take the spread damage.
    /// </summary>
    private IEnumerator testHeroSkillWithSpreading()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f), 
            new Vector3(3f, 2f) 
        };

        // These values go into the arcane storm's "target" and "other" params. The immune
        // neighbour is expected to end at 4 - 1 = 3 hp.
        float targetDamage = 3f, otherDamage = 1f;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Dungeon);
        
        startData[0].customize = defaultData(0, 4f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1],
            DCPlayer.Camp.Dungeon);
        startData[1].customize =  immuneLeaderSkillChessmanData(0, 4f, 4f).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(arcaneStormLeaderData(targetDamage, otherDamage));
        resetHeroHand(null, heroHand);

        // c is the immune chessman at points[1], not the point the skill is aimed at.
        Chessman c = gm.bf.unitController.getChessman(points[1]);
        yield return useLeaderSkillOn(0, points[0], 0);
        test(c.hp, c.maxHp - otherDamage, @"Chessman should be attacked");
    }

    /// <summary>
    /// A dungeon attacker with power 2 stands next to the immune hero-camp chessman. The expected
    /// hp of 4 - 2 = 2 shows that the immunity does not cover unit combat.
    /// </summary>
    private IEnumerator testCombat()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f), 
            new Vector3(3f, 2f) 
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2f, 4f, 4f).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1],
            DCPlayer.Camp.Hero);
        startData[1].customize = immuneLeaderSkillChessmanData(0, 4f, 4f).toJson();

        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        // The game is advanced to heroIdle so that the combat between the two chessmen runs before
        // hp is checked.
        yield return pass("heroIdle");

        test(c2.hp, c2.maxHp - c1.power, @"Chessman 2 should be attacked by chessman 1");
    }

    private IEnumerator testWithCleanUp()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2f, 2f), 
            new Vector3(3f, 2f) 
        };

        // Only points[1] is occupied. points[0] stays empty as the landing spot for the card
        // played from hand.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[1], 
            DCPlayer.Camp.Dungeon);
        startData[0].customize = immuneLeaderSkillChessmanData(0f, 4f, 4f).toJson();

        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(cleanUpChessmanData(0f, 4f, 4f));
        // The clean-up chessman goes in as the first argument. The leader lists in the skill cases
        // go in the second, with null in the first.
        resetHeroHand(heroHand);

        Chessman c = gm.bf.unitController.getChessman(points[1]);
        // The game is advanced to heroIdle before the card is played. The chessman is fetched
        // before that.
        yield return pass("heroIdle");
        yield return playHandChessmanOn(0, points[0]);
        // The chessman starts with a single ImmuneLeaderSkill condition. The test expects exactly
        // one ICapabilityFilter condition to remain after the CleanUp component fires on entering
        // the battlefield.
        test(c.cm.getConditions<ICapabilityFilter>() != null && c.cm.getConditions<ICapabilityFilter>().Count == 1, true, 
            @"Chessman shouldn't be cleaned up");
    }

    private IEnumerator testMerge()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f), 
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = immuneLeaderSkillChessmanData(0f, 4f, 4f).toJson();

        resetBattlefield(startData);

        Chessman c = gm.bf.unitController.getChessman(points[0]);
        // The chessman already has one ImmuneLeaderSkill condition from its start data, so after
        // these two calls three have been added in total. A count of 1 below means they were
        // merged.
        c.cm.addCondition(immuneLeaderSkillData());
        c.cm.addCondition(immuneLeaderSkillData());

        test(c.cm.getConditions<ICapabilityFilter>().Count, 1, @"Two conditions should be merged into one");

        // A single yield keeps this an iterator that StartCoroutine can run, even though every
        // check here is synchronous.
        yield return null;
    }

    private IEnumerator testAPI()
    {
        Vector3[] points = new Vector3[] { 
            new Vector3(2f, 2f)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0],
            DCPlayer.Camp.Hero);
        startData[0].customize = immuneLeaderSkillChessmanData(0f, 4f, 4f).toJson();

        resetBattlefield(startData);

        // With the Regular filter level, every query below is expected to hide the only chessman
        // on the field. Lookups are expected to give null or false, and list queries null or
        // empty.
        Chessman c = gm.bf.unitController.getChessman(points[0], UnitController.CapabilityFilterLevel.Regular);
        test(c, null, @"getChessman (point, FilterLevel)");

        bool isSuccess = gm.bf.unitController.tryGetChessman(points[0], out c, UnitController.CapabilityFilterLevel.Regular);
        test(isSuccess, false, @"tryGetChessman (point, FilterLevel");

        List<Vector3> pointList = gm.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.Regular);
        test(pointList == null || pointList.Count == 0, true, @"getNonEmptyPoints (FilterLevel)");

        List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.Regular);
        test(chessmanList == null || chessmanList.Count == 0, true, @"getChessmanList (Camp, FilterLevel)");
        chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular);
        test(chessmanList == null || chessmanList.Count == 0, true, @"getChessmanList (FilterLevel)");

        chessmanList = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, Vector3.one, UnitController.CapabilityFilterLevel.Regular);
        test(chessmanList == null || chessmanList.Count == 0, true, @"getNearAllies (Camp, point, FilterLevel)");

        chessmanList = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Hero, Vector3.one, UnitController.CapabilityFilterLevel.Regular);
        test(chessmanList == null || chessmanList.Count == 0, true, @"getNearEnemies (Camp, point, FilterLevel)");

        chessmanList = gm.bf.unitController.getNearChessman(Vector3.one, UnitController.CapabilityFilterLevel.Regular);
        test(chessmanList == null || chessmanList.Count == 0, true, @"getNearChessman (point, FilterLevel)");

        // There is a one-second pause before the case ends and control returns to startTest.
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Builds a plain unit whose only component is AttackNearOne combat. The power argument sets
    /// both power and originalPower, which is how testCombat gets its attacker.
    /// </summary>
    private ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = @"0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = @"chessman atlas 0";
        data.sprite = @"chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];

        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = @"AttackNearOne";
        return data;
    }

    /// <summary>
    /// Builds a unit with no components and one ImmuneLeaderSkill condition. It can neither act nor
    /// attack, so only external effects change its hp.
    /// </summary>
    private ChessmanData immuneLeaderSkillChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = @"0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = @"chessman atlas 0";
        data.sprite = @"chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = @"ImmuneLeaderSkill";
        return data;
    }

    /// <summary>
    /// Builds a hand chessman that moves onto the battlefield, attacks near units and runs CleanUp
    /// on DidEnterBattlefield. testWithCleanUp uses it against the immune condition.
    /// </summary>
    private ChessmanData cleanUpChessmanData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = @"0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = @"chessman atlas 0";
        data.sprite = @"chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[3];

        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = @"MoveToBattlefield";
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = @"AttackNearOne";
        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[2].name = @"CleanUp";
        return data;
    }

    /// <summary>
    /// A bare ImmuneLeaderSkill condition, used by testMerge to add duplicates with addCondition.
    /// </summary>
    private ConditionData immuneLeaderSkillData()
    {
        return new ConditionData()
        {
            name = @"ImmuneLeaderSkill"
        };
    }

    private ChessmanData fireBallLeaderData()
    {
        // Create the data of leader and add his skills
        ChessmanData leader = new ChessmanData();
        leader.type = Chessman.ChessmanType.Leader;
        leader.atlas = @"chessman atlas 0";
        leader.sprite = @"head hero mage";
        leader.type = Chessman.ChessmanType.Leader;
        // sp and maxSp are both set to 99, far above the actionSP of 1 in the skill param.
        leader.sp = leader.maxSp = 99;
        leader.components = new ChessmanComponentData[1];
        leader.components[0] = new ChessmanComponentData();
        leader.components[0].type = ChessmanComponent.Type.ChessmanAction;
        leader.components[0].name = @"ActionOnPoint";
        leader.components[0].param = new Dictionary<string,string>();
        leader.components[0].param["name"] = @"ImpFireball";
        // The skill settings are a JSON object nested as a string inside the component param
        // dictionary.
        leader.components[0].param["param"] = @"{""actionSP"": ""1"", ""power"": ""1""}";
        return leader;
    }

    private ChessmanData fireStormLeaderData()
    {
        // Create the data of leader and add his skills
        ChessmanData leader = new ChessmanData();
        leader.type = Chessman.ChessmanType.Leader;
        leader.atlas = @"chessman atlas 0";
        leader.sprite = @"head hero mage";
        leader.type = Chessman.ChessmanType.Leader;
        leader.sp = leader.maxSp = 99;
        leader.components = new ChessmanComponentData[1];
        leader.components[0] = new ChessmanComponentData();
        leader.components[0].type = ChessmanComponent.Type.ChessmanAction;
        leader.components[0].name = @"ActionOnBattlefield";
        leader.components[0].param = new Dictionary<string,string>();
        leader.components[0].param["name"] = @"ImpFireStorm";
        // minPower and maxPower bound the damage range used in the all-field check.
        leader.components[0].param["param"] = @"{""actionSP"": ""1"", ""minPower"": ""1"", ""maxPower"": ""3""}";
        return leader;
    }

    private ChessmanData arcaneStormLeaderData(float targetDamage, float otherDamage)
    {
        // Create the data of leader and add his skills
        ChessmanData leader = new ChessmanData();
        leader.type = Chessman.ChessmanType.Leader;
        leader.atlas = @"chessman atlas 0";
        leader.sprite = @"head hero mage";
        leader.type = Chessman.ChessmanType.Leader;
        leader.sp = leader.maxSp = 99;
        leader.components = new ChessmanComponentData[1];
        leader.components[0] = new ChessmanComponentData();
        leader.components[0].type = ChessmanComponent.Type.ChessmanAction;
        leader.components[0].name = @"ActionOnPoint";
        leader.components[0].param = new Dictionary<string,string>();
        leader.components[0].param["name"] = @"ImpArcaneStorm";
        // The JSON is built by concatenation with float.ToString. For 3f and 1f it gives
        // {"actionSP": "1", "target": "3", "other": "1"}.
        leader.components[0].param["param"] = @"{""actionSP"": ""1"", ""target"": """ + targetDamage.ToString() + @""", ""other"": """ 
            + otherDamage.ToString() + @"""}";
        return leader;
    }
}
