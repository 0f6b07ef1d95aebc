/*
 * Checks the FuneralBless death-triggered heal in play. Each case builds a small board with
 * resetBattlefield and gives the hero a hand. It then causes a death or removal with the leader's
 * skills or a sacrifice, and compares hp values read beforehand. startTest waits for the heroIdle
 * state, then runs the five cases in sequence, each inside its own test case group. Every case
 * rebuilds the battlefield and hand itself, so cases share no board layout. The private builders
 * at the bottom produce the ChessmanData that each case turns into start data with toJson.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFuneralBless : GamePlayTestScript {
	/// <summary>
	/// Cases run one after another because each is awaited with StartCoroutine before its group is
	/// closed, so group results never interleave.
	/// </summary>
	public override IEnumerator startTest() {
		/// 0. wait for hero idle state
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test when allies dead");
		yield return StartCoroutine(testWhenAlliesDead());
		endTestCaseGroup();

		startTestCaseGroup("Test when enemies dead");
		yield return StartCoroutine(testWhenEnemiesDead());
		endTestCaseGroup();

		startTestCaseGroup("Test when self dead");
		yield return StartCoroutine(testWhenSelfDead());
		endTestCaseGroup();

		startTestCaseGroup("Test when dispelled");
		yield return StartCoroutine(testWhenDispelled());
		endTestCaseGroup();

		startTestCaseGroup("Test sacrifice");
		yield return StartCoroutine(testSacrifice());
		endTestCaseGroup();
	}

	/// <summary>
	/// Kills a hero-camp unit next to nothing special and expects the FuneralBless unit to heal
	/// only a nearby living ally, not an enemy, a distant ally or a Mascot.
	/// </summary>
	IEnumerator testWhenAlliesDead() {
		/// 2. Create battlefield
		const int count = 6;
		Vector3[] points = new Vector3[count] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(1, 2), new Vector3(3, 2), new Vector3(4, 4), new Vector3(2, 3)
		};
		// Every unit checked for healing starts at hp 1 of maxHp 4, so a heal of 2 gives 3 and
		// stays under the cap; the expected oldHp + amount is therefore never clipped.
		float amount = 2.0f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		// The victim has hp 2, exactly the fireball's power 2 set in leaderData, so one cast kills
		// it.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(0, 2, 4).toJson();
		// The FuneralBless unit at (2,2) has hp 4 and survives. Against it, (1,2) and (3,2) are
		// one step away, (2,3) is one step away, and (4,4) is two steps away on both axes.
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralBlessChessmanData(0, 4, 4, amount).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 1, 4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 1, 4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = defaultData(0, 1, 4).toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Hero);
		// Mascot hp 10 is far below maxHp 99, so a heal would show as a changed hp if the Mascot
		// condition did not exclude it.
		startData[5].customize = mascotData(10, 99).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		// All hp values are read after the board is built and before the skill is used, so any
		// later difference comes from the death and what it triggers.
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		float oldHp2 = c2.hp;
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		float oldHp3 = c3.hp;
		Chessman c4 = gm.bf.unitController.getChessman(points[4]);
		float oldHp4 = c4.hp;
		Chessman c5 = gm.bf.unitController.getChessman(points[5]);
		float oldHp5 = c5.hp;

		// Hand slot 0 holds the leader; the last argument 1 matches the position of ImpFireball in
		// leaderData's components, aimed at the hp-2 unit at (0,0).
		yield return useLeaderSkillOn(0, points[0], 1);
		test(c2.hp, oldHp2 + amount, "Chessman 2 should be healed");
		test(c3.hp, oldHp3, "Chessman 3 shouldn't be healed when it is an enemy");
		// Chessman 4 at (4,4) is allied and damaged but two steps away in each direction, so an
		// unchanged hp shows the heal has a limited reach.
		test(c4.hp, oldHp4, "Chessman 4 shouldn't be healed when it is far away");
		test(c5.hp, oldHp5, "Mascot shouldn't be healed");
	}

	/// <summary>
	/// Same board as the allies case except the victim at (0,0) is in the Dungeon camp. The
	/// expectations are identical, so the heal must fire when an enemy dies as well.
	/// </summary>
	IEnumerator testWhenEnemiesDead() {
		/// 2. Create battlefield
		const int count = 6;
		Vector3[] points = new Vector3[count] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(1, 2), new Vector3(3, 2), new Vector3(4, 4), new Vector3(2, 3)
		};
		float amount = 2.0f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0, 2, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralBlessChessmanData(0, 4, 4, amount).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 1, 4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 1, 4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = defaultData(0, 1, 4).toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Hero);
		startData[5].customize = mascotData(10, 99).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		float oldHp2 = c2.hp;
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		float oldHp3 = c3.hp;
		Chessman c4 = gm.bf.unitController.getChessman(points[4]);
		float oldHp4 = c4.hp;
		Chessman c5 = gm.bf.unitController.getChessman(points[5]);
		float oldHp5 = c5.hp;

		yield return useLeaderSkillOn(0, points[0], 1);
		test(c2.hp, oldHp2 + amount, "Chessman 2 should be healed");
		test(c3.hp, oldHp3, "Chessman 3 shouldn't be healed when it is an enemy");
		test(c4.hp, oldHp4, "Chessman 4 shouldn't be healed when it is far away");
		test(c5.hp, oldHp5, "Mascot shouldn't be healed");
	}

	/// <summary>
	/// The FuneralBless unit itself has 2 hp and is the fireball target, so the heal must not fire
	/// for its own death.
	/// </summary>
	IEnumerator testWhenSelfDead() {
		/// 2. Create battlefield
		const int count = 2;
		Vector3[] points = new Vector3[count] {
			new Vector3(2, 2), new Vector3(1, 2)
		};
		float amount = 2.0f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = funeralBlessChessmanData(0, 2, 4, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(0, 1, 4).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		float oldHp = c.hp;

		// Fireball power 2 against 2 hp, so this hit kills the FuneralBless unit.
		yield return useLeaderSkillOn(0, points[0], 1);
		// The ally at (1,2) sits at hp 1 of 4, so a heal of 2 would show as 3; equality with oldHp
		// shows that the unit's own death gives no heal.
		test(c.hp, oldHp, "Chessman shouldn't be healed when funeral bless dead");
	}

	/// <summary>
	/// Dispels the FuneralBless unit first, then kills a dungeon unit, and expects the neighbouring
	/// ally not to be healed.
	/// </summary>
	IEnumerator testWhenDispelled() {
		/// 2. Create battlefield
		const int count = 3;
		Vector3[] points = new Vector3[count] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(1, 2)
		};
		float amount = 2.0f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0, 2, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralBlessChessmanData(0, 4, 4, amount).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 1, 4).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		Chessman c = gm.bf.unitController.getChessman(points[2]);
		float oldHp = c.hp;

		// Action 0 is ImpDispel, aimed at the FuneralBless unit at (2,2). It must come before the
		// kill: swapping these calls would kill the target while the bless is still on the unit.
		yield return useLeaderSkillOn(0, points[1], 0);
		// The dungeon unit at (0,0) has hp 2 and dies to the fireball's power 2. Leader sp 99 and
		// actionSP 1 per action leave room for both casts in one turn.
		yield return useLeaderSkillOn(0, points[0], 1);
		test(c.hp, oldHp, "Chessman shouldn't be healed");
	}

	/// <summary>
	/// Removes an allied unit by sacrifice instead of killing it, and expects no heal on the
	/// neighbour at (1,2).
	/// </summary>
	IEnumerator testSacrifice() {
		/// 2. Create battlefield
		const int count = 3;
		Vector3[] points = new Vector3[count] {
			new Vector3(0, 0), new Vector3(2, 2), new Vector3(1, 2)
		};
		float amount = 2.0f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(0, 2, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralBlessChessmanData(0, 4, 4, amount).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 1, 4).toJson();
		resetBattlefield(startData);

		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(sacrificeData(0, 4, 4));
		// Only the first hand list is filled here, unlike the leader cases, which pass null first
		// and the list second.
		resetHeroHand(heroHand);
		yield return pass("heroIdle");

		Chessman c = gm.bf.unitController.getChessman(points[2]);
		float oldHp = c.hp;
		// The first IChessmanAction on hand card 0 is taken; if it is not a
		// SacrificeAndMoveToBattlefield, as yields null and the next call throws a
		// NullReferenceException.
		SacrificeAndMoveToBattlefield sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
		// The hero unit at (0,0) is registered as the oblation before getSacrificeList is read, so
		// the list handed to the play includes it.
		sacrifice.addOblation(gm.bf.unitController.getChessman(points[0]));
		// The card is played onto the oblation's own point, (0,0).
		yield return playHandChessmanOn(0, points[0], 0, sacrifice.getSacrificeList());

		test(c.hp, oldHp, "Chessman shouldn't be healed");
	}

	/// <summary>
	/// A plain unit with no components; power sets both power and originalPower.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp) {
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
	/// Same base fields as defaultData plus one DidDie component named FuneralBless, which is the
	/// behavior under test.
	/// </summary>
	ChessmanData funeralBlessChessmanData(float power, float hp, float maxHp, float amount) {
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
		data.components[0].type = ChessmanComponent.Type.DidDie;
		data.components[0].name = "FuneralBless";
		data.components[0].param = new Dictionary<string, string>();
		// The heal amount travels as a string made with ToString under the key amount.
		data.components[0].param["amount"] = amount.ToString();
		return data;
	}

	ChessmanData sacrificeData(float power, float hp, float maxHp) {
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
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "SacrificeAndMoveToBattlefield";
		return data;
	}

	/// <summary>
	/// A component-free unit with power 0 and one condition named Mascot, used to check that
	/// Mascots are not healed.
	/// </summary>
	ChessmanData mascotData(float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		return data;
	}

	/// <summary>
	/// The order of the two components is what useLeaderSkillOn's last argument selects: 0 is
	/// ImpDispel and 1 is ImpFireball. sp and maxSp of 99 cover every cast these cases make.
	/// </summary>
	ChessmanData leaderData() {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpDispel";
		// The inner param is itself a JSON string; actionSP 1 is the sp charged per use.
		data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.ChessmanAction;
		data.components[1].name = "ActionOnPoint";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["name"] = "ImpFireball";
		// Power 2 matches the hp 2 of every unit the fireball is aimed at, so each cast is a kill.
		data.components[1].param["param"] = "{\"actionSP\": \"1\", \"power\": \"2\"}";
		return data;
	}
}
