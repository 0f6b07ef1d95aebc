/*
 * Tests the "NoMorale" condition. A hero unit of power 1 placed on a castle with keep score 10
 * must lower dungeon camp hp once. After NoMorale is added, a further pass to heroIdle must leave
 * camp hp unchanged, and adding NoMorale a second time must merge into one condition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestNoMorale : GamePlayTestScript {
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test no morale");
		yield return StartCoroutine(testNoMorale1());
		endTestCaseGroup();
	}

	IEnumerator testNoMorale1() {
		float keepScore = 10;
		float chessmanPower = 1;
		Vector3 point = new Vector3(2, 2);
		createCastle(point, keepScore, keepScore);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(defaultData(chessmanPower, 2, 2));
		resetHeroHand(handM);

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, point);
		yield return pass("heroIdle");

		// Worked value: dungeon campHp ends at maxCampHp - 10 - 1, the keep score plus the unit's
		// power.
		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - keepScore - chessmanPower, "Should reduce camp hp");

		Chessman c0 = gm.bf.unitController.getChessman(point);
		c0.cm.addCondition(noMoraleData());

		yield return pass("heroIdle");
		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - keepScore - chessmanPower, "Should not reduce camp hp");

		c0.cm.addCondition(noMoraleData());
		// The count is taken through IModifyMorale, so it reaches 1 only if NoMorale implements
		// that interface and the second add merges rather than stacks.
		test(c0.cm.getConditions<IModifyMorale>().Count, 1, "Should merge into one");
	}

	/// <summary>
	/// Unlike the other helpers, hp and maxHp come from arguments (2 and 2 here). The
	/// MoveToBattlefield action gets the param id "0".
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id						= "0";
		data.type					= Chessman.ChessmanType.Unit;
		data.atlas					= "chessman atlas 0";
		data.sprite					= "chessman 0";
		data.power = data.originalPower = power;
		data.hp						= hp;
		data.maxHp					= maxHp;

		data.components 			= new ChessmanComponentData[1];
		data.components[0] 			= new ChessmanComponentData();
		data.components[0].type 	= ChessmanComponent.Type.ChessmanAction;
		data.components[0].name 	= "MoveToBattlefield";
		data.components[0].param 	= new Dictionary<string, string>();
		data.components[0].param ["id"] = "0";

		return data;
	}

	ConditionData noMoraleData() {
		ConditionData data = new ConditionData();
		data.name = "NoMorale";
		return data;
	}
}
