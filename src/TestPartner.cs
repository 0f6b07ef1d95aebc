/*
 * Tests the "Partner" condition. The assertions expect it to raise a chessman's power while
 * another chessman with the condition's tag is on the battlefield, and to drop it back once that
 * chessman leaves or is transformed. partnerData builds a unit that both carries tag_test and
 * holds a Partner condition watching tag_test. Each case then changes the neighbour: untagged,
 * tagged ally, tagged enemy partner, removed by a leader skill, or altered at battle end. Every
 * unit starts at power 0, so originalPower is the baseline in all comparisons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPartner : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testNoTag());
		yield return StartCoroutine(testAlly());
		yield return StartCoroutine(testEnemy());
		yield return StartCoroutine(testLeave());
		yield return StartCoroutine(testTagAltered());
		endTestCaseGroup();
	}

	/// <summary>
	/// The ally at (2,2) is untagged because defaultData(null) skips the tag array. Power must stay
	/// at originalPower, which also shows that the partner's own tag_test does not boost it.
	/// </summary>
	IEnumerator testNoTag() {
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2),
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(null).toJson();
		resetBattlefield(startData);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(partnerData(1, "tag_test"));
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1]);

		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.power, c1.originalPower, "Should not increase power without correct tag");
	}

	IEnumerator testAlly() {
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2),
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData("tag_test").toJson();
		resetBattlefield(startData);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(partnerData(1, "tag_test"));
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1]);

		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.power > c1.originalPower, true, "Should increase power with correct tag");
	}

	/// <summary>
	/// The enemy at (2,2) is itself a tagged partner, and both chessmen must end up boosted. This
	/// shows a tagged chessman counts for Partner whatever its camp.
	/// </summary>
	IEnumerator testEnemy() {
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2),
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = partnerData(1, "tag_test").toJson();
		resetBattlefield(startData);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(partnerData(1, "tag_test"));
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1]);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);

		test(c0.power > c0.originalPower, true, "Should increase power with correct tag");
		test(c1.power > c1.originalPower, true, "Should increase power with correct tag");
	}

	/// <summary>
	/// Both units are placed directly by resetBattlefield, so c1 must already be boosted before
	/// anything is played. The hand is emptied and the leader slot gets leaderData. Its skill is
	/// aimed at the tagged ally at (2,2), which the test expects to remove, after which c1 must
	/// return to originalPower.
	/// </summary>
	IEnumerator testLeave() {
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2),
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData("tag_test").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = partnerData(1, "tag_test").toJson();
		resetBattlefield(startData);

		List<ChessmanData> leaderM = new List<ChessmanData>();
		leaderM.Add(leaderData());
		resetHeroHand(null, leaderM);

		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.power > c1.originalPower, true, "Power should be larger than original since there's a chessman with tag");

		yield return useLeaderSkillOn(0, points[0], 0);

		test(c1.power, c1.originalPower, "Power should return to original value after the tag chessman leave");
	}

	/// <summary>
	/// The tagged chessman at (2,2) carries a BattleEnd UnitTransform component. Passing to the
	/// next heroIdle is expected to trigger it. c1 returning to originalPower shows the transformed
	/// unit no longer matches tag_test.
	/// </summary>
	IEnumerator testTagAltered() {
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2),
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("tag_test").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = partnerData(1, "tag_test").toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.power > c1.originalPower, true, "Power should be larger than original since there's a chessman with tag");

		yield return pass("heroIdle");

		test(c1.power, c1.originalPower, "Power should return to original value after the tag chessman was altered");
	}

	/// <summary>
	/// A null or empty tagName leaves data.tag unset, which produces the untagged unit used by
	/// testNoTag.
	/// </summary>
	ChessmanData defaultData(string tagName) {
		ChessmanData data = new ChessmanData();
		data.id						= "0";
		data.type					= Chessman.ChessmanType.Unit;
		data.atlas					= "chessman atlas 0";
		data.sprite					= "chessman 0";
		data.power = data.originalPower = 0;
		data.hp						= data.maxHp = 1;

		if (!string.IsNullOrEmpty(tagName))
			data.tag 				= new string[] {tagName};

		data.components 			= new ChessmanComponentData[1];
		data.components[0] 			= new ChessmanComponentData();
		data.components[0].type 	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name 	= "MoveToBattlefield";

		return data;
	}

	/// <summary>
	/// Adds one Partner condition to a defaultData unit, with its tag param equal to tagName, so
	/// the unit both carries and watches the same tag.
	/// </summary>
	ChessmanData partnerData(float power, string tagName) {
		ChessmanData data 			= defaultData(tagName);
		data.conditions 			= new ConditionData[1];
		data.conditions[0] 			= new ConditionData();
		data.conditions[0].name	 	= "Partner";
		data.conditions[0].param 	= new Dictionary<string, string>();
		data.conditions[0].param ["tag"] = tagName;

		return data;
	}

	/// <summary>
	/// A unit tagged like defaultData, plus a BattleEnd UnitTransform component with the configured
	/// transformId param.
	/// </summary>
	ChessmanData transformData(string tagName) {
		ChessmanData data = new ChessmanData();
		data.id						= "0";
		data.type					= Chessman.ChessmanType.Unit;
		data.atlas					= "chessman atlas 0";
		data.sprite					= "chessman 0";
		data.power = data.originalPower = 0;
		data.hp						= data.maxHp = 1;
		data.tag 					= new string[] {tagName};

		data.components 			= new ChessmanComponentData[2];
		data.components[0] 			= new ChessmanComponentData();
		data.components[0].type 	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name 	= "MoveToBattlefield";
		data.components[1] 			= new ChessmanComponentData();
		data.components[1].type 	= ChessmanComponent.Type.BattleEnd;
		data.components[1].name 	= "UnitTransform";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param ["transformId"] = "148";

		return data;
	}
		
	/// <summary>
	/// A leader entry with sp and maxSp of 99 and an ActionOnBattlefield action naming
	/// "ImpFireball". Its own parameters are passed as a JSON string: actionSP 1 and power 99, well
	/// above the 1 hp of the test units.
	/// </summary>
	ChessmanData leaderData() {
		ChessmanData data				= new ChessmanData();
		data.type						= Chessman.ChessmanType.Leader;
		data.atlas						= "chessman atlas 0";
		data.sprite						= "head hero mage";
		data.type						= Chessman.ChessmanType.Leader;
		data.sp							= 99;
		data.maxSp						= 99;

		data.components 				= new ChessmanComponentData[1];
		data.components[0] 				= new ChessmanComponentData();
		data.components[0].type 		= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name 		= "ActionOnBattlefield";
		data.components[0].param		= new Dictionary<string, string>();
		data.components[0].param["name"]= "ImpFireball";
		data.components[0].param["param"]= "{\"actionSP\": \"1\", \"power\":\"99\"}";
		return data;
	}
}
