/*
 * Tests a unit card whose DidEnterBattlefield component is HealingWind, which takes an amount
 * param. Each case builds a battlefield, resets the hand to a single card, records the HP of the
 * units already placed and passes to heroIdle. It then plays card 0 onto an empty point and
 * compares the HP of those units. Cases cover hero-camp units near the drop point and far from it,
 * dungeon-camp units and Mascot-tagged units. They also cover a unit at full HP, a heal larger
 * than the missing HP, and a card whose DanceFlame component comes before HealingWind. Each group
 * finishes before the next begins.
 */
using System.Collections;
using UnityEngine;

public class TestHealingWind : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with friends around");
		yield return StartCoroutine(testWithFriendsAround());
		endTestCaseGroup();

		startTestCaseGroup("Test with enemies around");
		yield return StartCoroutine(testWithEnemiesAround());
		endTestCaseGroup();

		startTestCaseGroup("Test with mascots around");
		yield return StartCoroutine(testWithMascotsAround());
		endTestCaseGroup();

		startTestCaseGroup("Test with no friend around");
		yield return StartCoroutine(testWithNoFriendAround());
		endTestCaseGroup();

		startTestCaseGroup("Test with full HP");
		yield return StartCoroutine(testWithFullHp());
		endTestCaseGroup();

		startTestCaseGroup("Test when max HP lower than healing amount");
		yield return StartCoroutine(testWhenMaxHpLowerThanHealingAmount());
		endTestCaseGroup();

		startTestCaseGroup("Test when unit's HP is 0");
		yield return StartCoroutine(testWhenUnitHpIsZero());
		endTestCaseGroup();
	}

	IEnumerator testWithFriendsAround() {
		Vector3[] points = new Vector3[]{
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(4, 2),
			new Vector3(2, 2)
		};
		float amount = 1;
		// Three hero-camp units at 2 of 4 HP sit at (1, 2), (3, 2) and (4, 2), and the card lands
		// on (2, 2). Each unit is expected to gain exactly the amount of 1.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 2, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(2, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(healingWindChessmanData(amount));
		resetHeroHand(cards);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		// Old HP is copied into plain floats before the card is played. The chessman references
		// are read again afterwards, so the comparison sees the change the heal made.
		float oldHp1 = c1.hp;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float oldHp2 = c2.hp;
		Chessman c3 = gm.bf.unitController.getChessman(points[2]);
		float oldHp3 = c3.hp;
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[3]);
		test(c1.hp, oldHp1 + amount, "Chessman 1 should be healed");
		test(c2.hp, oldHp2 + amount, "Chessman 2 should be healed");
		test(c3.hp, oldHp3 + amount, "Chessman 3 should be healed");
	}

	/// <summary>
	/// Enemy units start at 2 of 4 HP, leaving room for a heal, so an unchanged HP shows they were
	/// skipped and not capped.
	/// </summary>
	IEnumerator testWithEnemiesAround() {
		Vector3[] points = new Vector3[]{
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(2, 2)
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 2, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(healingWindChessmanData(amount));
		resetHeroHand(cards);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		float oldHp1 = c1.hp;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float oldHp2 = c2.hp;
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[2]);
		test(c1.hp, oldHp1, "Chessman 1 shouldn't be healed");
		test(c2.hp, oldHp2, "Chessman 2 shouldn't be healed");
	}

	IEnumerator testWithMascotsAround() {
		Vector3[] points = new Vector3[]{
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(2, 2)
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The mascots start at 90 of 99 HP, so they have room to gain HP. Unchanged values show
		// they were left out, not capped.
		startData[0].customize = mascotChessmanData(90).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = mascotChessmanData(90).toJson();
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(healingWindChessmanData(amount));
		resetHeroHand(cards);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		float oldHp1 = c1.hp;
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float oldHp2 = c2.hp;
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[2]);
		test(c1.hp, oldHp1, "Mascot 1 shouldn't be healed");
		test(c2.hp, oldHp2, "Mascot 2 shouldn't be healed");
	}

	IEnumerator testWithNoFriendAround() {
		Vector3[] points = new Vector3[]{
			new Vector3(0, 0),
			new Vector3(1, 0),
			new Vector3(2, 0),
			new Vector3(3, 0),
			new Vector3(4, 0),
			new Vector3(2, 2)
		};
		float amount = 1;
		// The last point is the drop target, so startData has one slot fewer than points and index
		// i means the same unit in both arrays. All five units sit on row y = 0, two rows from (2,
		// 2), yet each is expected to gain the amount. That expectation requires the heal to reach
		// units that are not adjacent to the drop point.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length - 1];
		for (int i = 0; i < startData.Length; ++i) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = defaultData(2, 2, 4).toJson();
		}
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(healingWindChessmanData(amount));
		resetHeroHand(cards);

		var oldHpList = new System.Collections.Generic.List<float>();
		// HP is saved by index so the loop after the play can compare each unit with its own
		// starting value.
		for (int i = 0; i < startData.Length; ++i) {
			oldHpList.Add(gm.bf.unitController.getChessman(points[i]).hp);
		}
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[points.Length - 1]);
		for (int i = 0; i < startData.Length; ++i) {
			test(gm.bf.unitController.getChessman(points[i]).hp, oldHpList[i] + amount, "Should heal chessman " + i);
		}
	}

	IEnumerator testWithFullHp() {
		Vector3[] points = new Vector3[]{
			new Vector3(1, 2),
			new Vector3(2, 2)
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The unit starts at 4 of 4 HP, so a heal of 1 must leave it at 4.
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(healingWindChessmanData(amount));
		resetHeroHand(cards);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldHp = c.hp;
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[1]);
		test(c.hp, oldHp, "Chessman shouldn't be added HP");
	}

	IEnumerator testWhenMaxHpLowerThanHealingAmount() {
		Vector3[] points = new Vector3[]{
			new Vector3(1, 2),
			new Vector3(2, 2)
		};
		// A heal of 5 on a unit at 2 of 4 HP would reach 7 without a cap. The check expects HP to
		// stop at the maxHp of 4.
		float amount = 5;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(healingWindChessmanData(amount));
		resetHeroHand(cards);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[1]);
		test(c.hp, c.maxHp, "Chessman's HP shouldn't higher than max HP");
	}

	IEnumerator testWhenUnitHpIsZero() {
		Vector3[] points = new Vector3[]{
			new Vector3(1, 2),
			new Vector3(2, 2)
		};
		float amount = 1;
		float power = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The unit starts at 1 of 4 HP. The card played next carries DanceFlame with power 1,
		// listed before HealingWind with amount 1.
		startData[0].customize = defaultData(2, 1, 4).toJson();
		resetBattlefield(startData);

		var cards = new System.Collections.Generic.List<ChessmanData>();
		cards.Add(danceFlameChessmanData(amount, power));
		resetHeroHand(cards);

		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[1]);
		// The unit is looked up only after the card has been played. The test expects no chessman
		// left at the point, meaning the 1-HP unit was removed rather than kept alive by the heal.
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		test(c, null, "Chessman shouldn't be healed");
	}

	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		// Units built here carry the same MoveToBattlefield action as the cards, but no
		// HealingWind. Only the card played from the hand can heal.
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield",
			}
		};
		return data;
	}

	/// <summary>
	/// Builds a card with 2 power and 4 of 4 HP. Component 0 lets it be played onto the
	/// battlefield, and component 1 is HealingWind, whose amount is stored as text in its param
	/// dictionary.
	/// </summary>
	ChessmanData healingWindChessmanData(float amount) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield",
			},
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.DidEnterBattlefield,
				name = "HealingWind",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
		};
		data.components[1].param["amount"] = amount.ToString();
		return data;
	}

	/// <summary>
	/// DanceFlame sits at index 1 and HealingWind at index 2, and the param writes below depend on
	/// those indexes. Reordering the array would put each value on the wrong component.
	/// </summary>
	ChessmanData danceFlameChessmanData(float amount, float power) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[] {
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield",
			},
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.DidEnterBattlefield,
				name = "DanceFlame",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.DidEnterBattlefield,
				name = "HealingWind",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
		};
		data.components[1].param["power"] = power.ToString();
		data.components[2].param["amount"] = amount.ToString();
		return data;
	}

	/// <summary>
	/// hp comes from the caller while maxHp stays at 99, so the caller decides how much room the
	/// mascot has to be healed.
	/// </summary>
	ChessmanData mascotChessmanData(float hp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = hp;
		data.maxHp = 99;
		data.conditions = new ConditionData[] {
			new ConditionData() {
				name = "Mascot",
			},
		};
		return data;
	}
}
