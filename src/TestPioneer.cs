/*
 * Runs gameplay scenarios that check how units reach or avoid a camp's graveyard, and how the
 * Pioneer play condition reads that count. startTest waits for heroIdle, then awaits each scenario
 * coroutine in turn inside two named test case groups. Each scenario rebuilds the battlefield and
 * hands through the inherited reset helpers, advances play with pass or card plays, and checks
 * counts with test. Card data comes from the builder methods at the bottom. The scenarios share
 * the same gm state, so each one relies on its own reset rather than on what the previous one left
 * behind.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestPioneer : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		// Every scenario assumes play starts from the hero's idle state, so nothing runs until
		// that state is reached.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test graveyard behavior");
		yield return StartCoroutine(testUnitDie());
		yield return StartCoroutine(testSacrifice());
        yield return StartCoroutine(testLeaderReturn());
		yield return StartCoroutine(testLeaderDie());
		yield return StartCoroutine(testAlter());
        yield return StartCoroutine(testCharm());

		endTestCaseGroup();

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testGraveyardNumber());
        yield return StartCoroutine(testDungeon());
		endTestCaseGroup();
	}

    /// <summary>
    /// Places one hero unit and two dungeon units, all built by defaultData with power 99 against
    /// hp 1, so a single landed attack is expected to kill. After one pass, each camp's graveyard
    /// must hold exactly one unit, which checks that deaths are filed by camp.
    /// </summary>
    System.Collections.IEnumerator testUnitDie()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2f, 2f),
            new Vector3(3f, 2f),
            new Vector3(0f, 2f)
        };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("AttackNearOne", 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData("AttackNearOne", 2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData("PenetrationAttack", 2).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle");

        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 1, "There should be 1 chessman in Hero graveyard");
        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Dungeon), 1, "There should be 1 chessman in Dungeon graveyard");
    }

    /// <summary>
    /// A hero unit stands at (2,2), and the hero draws a single sacrifice card. The card's first
    /// IChessmanAction is cast to SacrificeAndMoveToBattlefield and given that unit as its
    /// oblation. The card is then played on the same point with the sacrifice list passed along,
    /// and the hero graveyard must go from 0 to 1.
    /// </summary>
    System.Collections.IEnumerator testSacrifice()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2f, 2f)
        };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("AttackNearOne", 2).toJson();
        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(sacrificeData());
        resetHeroHand(heroHand);
        yield return heroDrawFullHand();

        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 0, "No chessman in graveyard after reset");

        // The cast depends on sacrificeData having SacrificeAndMoveToBattlefield as its only
        // component. With any other action, as yields null and addOblation throws.
        var sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
        sacrifice.addOblation(gm.bf.unitController.getChessman(points[0]));
        yield return playHandChessmanOn(0, points[0], 0, sacrifice.getSacrificeList());

        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 1, "Should add one chessman after sacrificing a chessman");
    }

    /// <summary>
    /// Starts from an empty battlefield, and the hero gets only a leader whose skill is
    /// ImpRushToBattlefield; the hand argument is null. Using the skill at (2,2) must put one unit
    /// on the field. After a pass that unit must be gone while the hero graveyard stays at 0.
    /// </summary>
    System.Collections.IEnumerator testLeaderReturn()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2f, 2f)
        };
        resetBattlefield();

        var heroHand = new List<ChessmanData>();
        heroHand.Add(leaderData());
        resetHeroHand(null, heroHand);

        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 0, "No chessman in graveyard after reset");

        yield return useLeaderSkillOn(0, points[0], 0);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "There should be a chessman in battlefield");

        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "There should be no chessman in battlefield");
        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 0, "Leader chessman should not go to graveyard");
    }

    /// <summary>
    /// Same summon as testLeaderReturn, but a dungeon PenetrationAttack unit with range 2 stands at
    /// (0,2), two steps from the summon point. The field must hold 2 units after the skill and 1
    /// after the pass, while the hero graveyard still reads 0.
    /// </summary>
    System.Collections.IEnumerator testLeaderDie()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2f, 2f),
            new Vector3(0f, 2f)
        };
        var startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(leaderData());
        resetHeroHand(null, heroHand);

        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 0, "No chessman in graveyard after reset");

        yield return useLeaderSkillOn(0, points[0], 0);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "There should be 2 chessman in battlefield");

        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "There should be 1 chessman in battlefield");
        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 0, "Leader chessman should not go to graveyard");
    }

    /// <summary>
    /// Dungeon PenetrationAttack units stand at (0,2), (2,2) and (3,2); the first has range 4. The
    /// hero plays the Alter card (power 0, hp 4) at (4,2). After the pass, gm.outside must have
    /// exactly 2 children, the expected place for altered units' original bodies.
    /// </summary>
    System.Collections.IEnumerator testAlter()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(0f, 2f),    // PenetrationAttack expected
            new Vector3(2f, 2f),    // PenetrationAttack expected
            new Vector3(3f, 2f),    // PenetrationAttack expected
            new Vector3(4f, 2f)     // The chessman will be alter to here.
        };
        var startData = new DungeonChessmanStartData[3];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("PenetrationAttack", 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData("PenetrationAttack", 2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData("PenetrationAttack", 2).toJson();
        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(alterData());
        resetHeroHand(heroHand);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[3], 0);
        yield return pass("heroIdle");

        test(gm.outside.transform.childCount, 2, "Altered units' original body should go to outside");
    }

    /// <summary>
    /// The dungeon unit at (2,2) gets a BattleEnd component named Charmed at runtime, with no
    /// params. After the pass the hero graveyard must hold 1 even though no hero unit was placed.
    /// That checks the unit dies into the graveyard of the camp it has at death, not the one it
    /// started in.
    /// </summary>
    System.Collections.IEnumerator testCharm()
    {
        Vector3[] points = new Vector3[]{            
            new Vector3(0f, 2f),
            new Vector3(2f, 2f)
        };
        var startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData("PenetrationAttack", 2).toJson();
        resetBattlefield(startData);

        var c1 = gm.bf.unitController.getChessman(points[1]);
        var data = new ChessmanComponentData();
        data.type = ChessmanComponent.Type.BattleEnd;
        data.name = "Charmed";
        c1.addComponent(data);

        yield return pass("heroIdle");

        test(gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero), 1, "Unit should go to the graveyard of its current camp");
    }

    /// <summary>
    /// Adjacent dungeon and hero units, both power 99 and hp 1, plus a Pioneer card with amount 1.
    /// Before any pass nothing has died, so checkActionConditions must be false. After one pass a
    /// death is expected, so the same card must become playable.
    /// </summary>
    System.Collections.IEnumerator testGraveyardNumber()
    {
        Vector3[] points = new Vector3[]{
            new Vector3(2f, 2f),
            new Vector3(3f, 2f)
        };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("AttackNearOne", 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData("AttackNearOne", 2).toJson();
        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(pioneerData());
        resetHeroHand(heroHand);
        yield return heroDrawFullHand();

        test(gm.hero.hand[0].cm.checkActionConditions(), false, "Cannot play when there's not enough units in graveyard");

        yield return pass("heroIdle");

        test(gm.hero.hand[0].cm.checkActionConditions(), true, "Can play when there's enough units in graveyard");
    }

    /// <summary>
    /// The dungeon holds the same Pioneer card with no units placed, yet checkActionConditions must
    /// return true. The graveyard requirement is expected to bind the hero only.
    /// </summary>
    System.Collections.IEnumerator testDungeon()
    {
        resetBattlefield();

        var dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(pioneerData());
        resetDungeonHand(dungeonHand);

        yield return pass("heroIdle");
      
        test(gm.dungeon.hand[0].cm.checkActionConditions(), true, "Dungeon player has not limit");
    }

    /// <summary>
    /// Builds a unit with power and originalPower 99 and hp and maxHp 1, plus a MoveToBattlefield
    /// action and a UnitCombat component named by combatName. range is stored as a string param, so
    /// 2 becomes "2".
    /// </summary>
    ChessmanData defaultData(string combatName, int range = 2)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 99;
        data.hp = data.maxHp = 1;

        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = combatName;
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param.Add("range", range.ToString());

        return data;
    }

    /// <summary>
    /// Unlike defaultData, this card has power 1 and no UnitCombat. Its single component is the
    /// action that testSacrifice casts.
    /// </summary>
    ChessmanData sacrificeData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = data.maxHp = 1;

        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "SacrificeAndMoveToBattlefield";

        return data;
    }

    /// <summary>
    /// A Leader with sp and maxSp 99 whose only ActionOnPoint component names ImpRushToBattlefield.
    /// The nested param is a JSON string giving actionSP 1 and an id.
    /// </summary>
    ChessmanData leaderData()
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
        data.components[0].param["name"] = "ImpRushToBattlefield";
        data.components[0].param["param"] = "{\"actionSP\": \"1\", \"id\": \"hero_2_unit\"}";

        return data;
    }

    /// <summary>
    /// Power 0 and hp 4, with an AttackNearOne combat that has no range param. The Alter component
    /// is typed DidEnterBattlefield, tying it to the moment testAlter plays the card.
    /// </summary>
    ChessmanData alterData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 4;

        data.components = new ChessmanComponentData[3];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.UnitCombat;
        data.components[1].name = "AttackNearOne";

        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[2].name = "Alter";

        return data;
    }

    /// <summary>
    /// Reuses defaultData's AttackNearOne unit and attaches one Pioneer condition with amount "1",
    /// the threshold that testGraveyardNumber and testDungeon probe.
    /// </summary>
    ChessmanData pioneerData()
    {
        var data = defaultData("AttackNearOne", 2);

        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Pioneer";
        data.conditions[0].param = new Dictionary<string, string>();
        data.conditions[0].param.Add("amount", "1");

        return data;
    }
}
