/*
 * Exercises the ProtectingMagic and Protection chessman components through coroutine cases that
 * startTest runs one after another. Each case fills a DungeonChessmanStartData array, puts
 * per-piece ChessmanData serialised by toJson into customize, and passes the array to
 * resetBattlefield. It then gives a leader hand holding one fireballLeaderData entry and fires the
 * leader skill at the ProtectingMagic piece on (0,0). Finally it counts the ILateModifyDamage
 * conditions on the pieces. The ally, enemy and protection-around layouts each run twice, first
 * with the hero leader casting and then with the dungeon leader, chosen by a bool passed to the
 * helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestProtectingMagic : GamePlayTestScript
{
	
	public TestProtectingMagic()
	{
	}

	public override IEnumerator startTest()
	{
		// Every group below starts from this state, so nothing is set up until heroIdle is
		// reached.
		yield return waitForState("heroIdle");
		
        startTestCaseGroup("Test animation");
		yield return StartCoroutine(testMultiProtections());
        endTestCaseGroup();
        
        startTestCaseGroup("Test when our hero uses skill");
        // False sends each helper down its hero branch, which calls resetHeroHand and then
        // useLeaderSkillOn.
        bool isLeaderDungeon = false;
		yield return StartCoroutine(testWithAllyUnits(isLeaderDungeon));
		yield return StartCoroutine(testWithEnemyUnits(isLeaderDungeon));
		yield return StartCoroutine(testWithProtectionAround(isLeaderDungeon));
        endTestCaseGroup();

        startTestCaseGroup("Test when enemy's hero uses skill");
        // True switches the same three layouts to resetDungeonHand and useDungeonSkillOn. The
        // opposing leader then casts on the hero-camp ProtectingMagic piece, and the expected
        // counts stay the same.
        isLeaderDungeon = true;
		yield return StartCoroutine(testWithAllyUnits(isLeaderDungeon));
		yield return StartCoroutine(testWithEnemyUnits(isLeaderDungeon));
		yield return StartCoroutine(testWithProtectionAround(isLeaderDungeon));
        endTestCaseGroup();

        startTestCaseGroup("Test when cleaned up");
		yield return StartCoroutine(testWhenCleanedUp());
        endTestCaseGroup();
	}


	/// <summary>
	/// Places seven hero pieces: ProtectingMagic at (0,0), Protection at (2,2) and (3,1), and four
	/// plain pieces. It then casts once. This case makes no test() call, so it passes or fails on
	/// nothing by itself.
	/// </summary>
	private IEnumerator testMultiProtections()
	{
        const int len = 7;
		Vector3[] points = new Vector3[len] 
		{ 
            new Vector3(0, 0),
            new Vector3(2, 2),
            new Vector3(3, 1),
            new Vector3(1, 0),
            new Vector3(0, 1),
            new Vector3(3, 2),
            new Vector3(2, 1)
        };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Only the ProtectingMagic piece gets 99 hp and maxHp. Every other piece in this layout
		// has 1.
		startData[0].customize = protectingMagicChessmanData(0, 99, 99, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = protectionChessmanData(0, 1, 1, 1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = protectionChessmanData(0, 1, 1, 1).toJson();
		// Starting at index 3 fills the four remaining slots with plain pieces. Bounding the loop
		// by points.Length keeps startData and points the same size.
		for (int i = 3; i < points.Length; ++i)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = defaultData(0, 1, 1).toJson();
		}
        resetBattlefield(startData);

        List<ChessmanData> hand;
        hand = new List<ChessmanData>();
        hand.Add(fireballLeaderData());
        resetHeroHand(null, hand);

        yield return useLeaderSkillOn(0, points[0]);
    }

	/// <summary>
	/// Layout: hero ProtectingMagic at (0,0), hero plain piece at (0,1), hero Protection at (4,0),
	/// hero plain piece at (4,1) and a dungeon plain piece at (3,0). The three hero pieces other
	/// than the caster must each end with exactly one ILateModifyDamage condition. The dungeon
	/// piece must end with none.
	/// </summary>
	private IEnumerator testWithAllyUnits(bool isLeaderCampDungeon)
	{
        const int len = 5;
		Vector3[] points = new Vector3[len] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(4, 0), new Vector3(4, 1), new Vector3(3, 0) };
        // Both protective components share this value. The assertions check only how many
        // conditions there are, not the amount they reduce.
        float reduceAmount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = protectingMagicChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(0, 4, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = protectionChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(0, 4, 4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand;
        // The branches differ only in which side's hand is reset and which skill call is made.
        // Both target the ProtectingMagic piece.
        if (isLeaderCampDungeon)
        {
            hand = new List<ChessmanData>();
            hand.Add(fireballLeaderData());
            resetDungeonHand(null, hand);
            yield return useDungeonSkillOn(0, points[0]);
        }
        else
        {
            hand = new List<ChessmanData>();
            hand.Add(fireballLeaderData());
            resetHeroHand(null, hand);
            yield return useLeaderSkillOn(0, points[0]);
        }

        // The lookups run after the skill coroutine has finished, so they see the conditions it
        // left behind.
        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);// hero unit
        Chessman cm2 = gm.bf.unitController.getChessman(points[2]);// hero unit
        Chessman cm3 = gm.bf.unitController.getChessman(points[3]);// hero unit
        Chessman cm4 = gm.bf.unitController.getChessman(points[4]);// dungeon unit
        // Each check tests for null before Count. A null list counts as a failure in the positive
        // checks and as no conditions in the negative ones.
        test(
            (cm1.cm.getConditions<ILateModifyDamage>() != null && cm1.cm.getConditions<ILateModifyDamage>().Count == 1),
            true,
            "Chessman 1 should be added defense one turn");
        test(
            (cm2.cm.getConditions<ILateModifyDamage>() != null && cm2.cm.getConditions<ILateModifyDamage>().Count == 1),
            true,
            "Chessman 2 should be added defense one turn");
        // The piece at (4,1) is not next to the caster at (0,0), yet it is expected to get exactly
        // one condition.
        test(
            (cm3.cm.getConditions<ILateModifyDamage>() != null && cm3.cm.getConditions<ILateModifyDamage>().Count == 1),
            true,
            "Chessman 3 should be added defense one turn");

        // The dungeon piece at (3,0) stands next to the Protection piece at (4,0) and still must
        // get nothing because it is on the other camp.
        test(
            (cm4.cm.getConditions<ILateModifyDamage>() == null || cm4.cm.getConditions<ILateModifyDamage>().Count == 0),
            true,
            "Chessman 4 shouldn't be added defense one turn when it is an enemy");
    }

	/// <summary>
	/// Same coordinates as testWithAllyUnits, but the camps are swapped. Only the caster at (0,0)
	/// and the plain piece at (3,0) are hero. The Protection piece at (4,0) and its neighbours are
	/// dungeon. All four checked pieces must end with zero conditions.
	/// </summary>
	private IEnumerator testWithEnemyUnits(bool isLeaderCampDungeon)
	{
        const int len = 5;
		Vector3[] points = new Vector3[len] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(4, 0), new Vector3(4, 1), new Vector3(3, 0) };
        float reduceAmount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = protectingMagicChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(0, 4, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = protectionChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 4, 4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand;
        if (isLeaderCampDungeon)
        {
            hand = new List<ChessmanData>();
            hand.Add(fireballLeaderData());
            resetDungeonHand(null, hand);
            yield return useDungeonSkillOn(0, points[0]);
        }
        else
        {
            hand = new List<ChessmanData>();
            hand.Add(fireballLeaderData());
            resetHeroHand(null, hand);
            yield return useLeaderSkillOn(0, points[0]);
        }

        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);// dungeon unit
        Chessman cm2 = gm.bf.unitController.getChessman(points[2]);// dungeon unit
        Chessman cm3 = gm.bf.unitController.getChessman(points[3]);// dungeon unit
        Chessman cm4 = gm.bf.unitController.getChessman(points[4]);// hero unit
        test(
            (cm1.cm.getConditions<ILateModifyDamage>() == null || cm1.cm.getConditions<ILateModifyDamage>().Count == 0),
            true,
            "Chessman 1 shouldn't be added defense one turn when it is an enemy");
        test(
            (cm2.cm.getConditions<ILateModifyDamage>() == null || cm2.cm.getConditions<ILateModifyDamage>().Count == 0),
            true,
            "Chessman 2 shouldn't be added defense one turn when it is an enemy");
        test(
            (cm3.cm.getConditions<ILateModifyDamage>() == null || cm3.cm.getConditions<ILateModifyDamage>().Count == 0),
            true,
            "Chessman 3 shouldn't be added defense one turn when it is an enemy");

        // The hero piece at (3,0) is next to the dungeon-camp Protection piece at (4,0). It is
        // still expected to get no condition.
        test(
            (cm4.cm.getConditions<ILateModifyDamage>() == null || cm4.cm.getConditions<ILateModifyDamage>().Count == 0),
            true,
            "Chessman 4 shouldn't be added defense one turn when it is not near protection or protecting magic");
	}

	/// <summary>
	/// Three hero pieces: ProtectingMagic at (0,0), Protection at (0,1) and a plain piece at (1,0).
	/// The plain piece is next to both sources. Each piece, the caster included, must carry exactly
	/// one condition, so a second grant from overlapping sources would fail the Count == 1 checks.
	/// </summary>
	private IEnumerator testWithProtectionAround(bool isLeaderCampDungeon)
	{
        const int len = 3;
		Vector3[] points = new Vector3[len] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 0) };
        float reduceAmount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = protectingMagicChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = protectionChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> hand;
        if (isLeaderCampDungeon)
        {
            hand = new List<ChessmanData>();
            hand.Add(fireballLeaderData());
            resetDungeonHand(null, hand);
            yield return useDungeonSkillOn(0, points[0]);
        }
        else
        {
            hand = new List<ChessmanData>();
            hand.Add(fireballLeaderData());
            resetHeroHand(null, hand);
            yield return useLeaderSkillOn(0, points[0]);
        }

        Chessman cm0 = gm.bf.unitController.getChessman(points[0]);
        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[2]);
        test(
            (cm0.cm.getConditions<ILateModifyDamage>() != null && cm0.cm.getConditions<ILateModifyDamage>().Count == 1),
            true,
            "Chessman 0 should be added defense one turn once");
        test(
            (cm1.cm.getConditions<ILateModifyDamage>() != null && cm1.cm.getConditions<ILateModifyDamage>().Count == 1),
            true,
            "Chessman 1 should be added defense one turn once");
        test(
            (cm2.cm.getConditions<ILateModifyDamage>() != null && cm2.cm.getConditions<ILateModifyDamage>().Count == 1),
            true,
            "Chessman 2 should be added defense one turn once");
	}

	/// <summary>
	/// Checks that the ProtectingMagic effect no longer reaches a neighbour after a dungeon CleanUp
	/// piece has entered the battlefield next to the caster.
	/// </summary>
	private IEnumerator testWhenCleanedUp()
	{
        const int len = 3;
		Vector3[] points = new Vector3[len] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 0) };
        float reduceAmount = 1;
		// Only two pieces are placed, although points has three entries. points[2] at (1,0) stays
		// empty so the CleanUp piece can be played onto it.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = protectingMagicChessmanData(0, 4, 4, reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        // The first list holds the CleanUp piece and is kept as follower. hand is then reassigned
        // to a fresh list holding the fireball leader. So resetDungeonHand receives the unit list
        // first and the leader list second.
        List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(cleanUpChessmanData(0, 4, 4));
        List<ChessmanData> follower = hand;
        hand = new List<ChessmanData>();
        hand.Add(fireballLeaderData());
        resetDungeonHand(follower, hand);

        // The plain hero piece at (0,1) is fetched before the turn passes. The assertion reads
        // this same reference after the skill.
        Chessman cm1 = gm.bf.unitController.getChessman(points[1]);

        // The order matters: pass to heroIdle first, then play the CleanUp piece next to the
        // caster, then fire the dungeon skill at the caster.
        yield return pass("heroIdle");
        yield return playDungeonHandOn(0, points[2]);
        yield return useDungeonSkillOn(0, points[0]);
        test(
            (cm1.cm.getConditions<ILateModifyDamage>() == null || cm1.cm.getConditions<ILateModifyDamage>().Count == 0),
            true,
            "Chessman shouldn't be added defense one turn when protecting magic is cleaned up");
	}

	/// <summary>
	/// Plain unit with no components, so it reacts only to what other pieces apply to it. power and
	/// originalPower start equal.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
	{
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
		return data;
	}

	/// <summary>
	/// Adds a single OnLeaderSkill component named ProtectingMagic. param values are strings, so
	/// reduceAmount goes through float.ToString, for example 1f becomes "1".
	/// </summary>
	private ChessmanData protectingMagicChessmanData(float power, float hp, float maxHp, float reduceAmount)
	{
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        data.components[0].name = "ProtectingMagic";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["reduceAmount"] = reduceAmount.ToString();

        return data;
	}

	/// <summary>
	/// Same stats layout as protectingMagicChessmanData, but its single component is a BattleStart
	/// component named Protection with the same reduceAmount param.
	/// </summary>
	private ChessmanData protectionChessmanData(float power, float hp, float maxHp, float reduceAmount)
	{
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[1];
        
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.BattleStart;
        data.components[0].name = "Protection";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["reduceAmount"] = reduceAmount.ToString();

        return data;
	}

	/// <summary>
	/// Three components with no param dictionaries: MoveToBattlefield as its action, CleanUp on
	/// DidEnterBattlefield, and AttackNearOne for combat.
	/// </summary>
	private ChessmanData cleanUpChessmanData(float power, float hp, float maxHp)
	{
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        data.components = new ChessmanComponentData[3];
        
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "CleanUp";

        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.UnitCombat;
        data.components[2].name = "AttackNearOne";

        return data;
	}

    /// <summary>
    /// Leader entry used by every case. sp and maxSp are set to 99, and the action asks for
    /// actionSP 1, so one cast fits within the starting sp.
    /// </summary>
    private ChessmanData fireballLeaderData()
    {
        ChessmanData data = new ChessmanData();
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
        data.components[0].param["name"] = "ImpFireball";
        // The verbatim string doubles its quotes and yields the nested JSON {"actionSP": "1",
        // "power": "2"}, which is stored whole as a single string param.
        data.components[0].param["param"] = @"{""actionSP"": ""1"", ""power"": ""2""}";

        return data;
    }
}
