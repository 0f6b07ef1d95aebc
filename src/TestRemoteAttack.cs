/*
 * Tests the RemoteAttack combat component. A hero piece at the origin and a dungeon AttackNearOne
 * piece at (2,2) are placed, the turn passes to heroIdle, and the dungeon piece's hp must then
 * equal its maxHp minus the attacker's power. testEffect repeats this for ten effect names passed
 * as the effect param. testRemoteTarget1 repeats it with every chessmanData default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestRemoteAttack : GamePlayTestScript
{
	
	public TestRemoteAttack()
	{
	}

	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
        startTestCaseGroup("Test effect");
        yield return StartCoroutine(testEffect("arrow"));
        yield return StartCoroutine(testEffect("fireball"));
        yield return StartCoroutine(testEffect("big fireball"));
        yield return StartCoroutine(testEffect("sprite ball"));
        yield return StartCoroutine(testEffect("rock"));
        yield return StartCoroutine(testEffect("shell"));
        yield return StartCoroutine(testEffect("iceball"));
        yield return StartCoroutine(testEffect("light ball"));
        yield return StartCoroutine(testEffect("pink"));
        yield return StartCoroutine(testEffect("lightning"));
        endTestCaseGroup();

        startTestCaseGroup("Test remote target");
        yield return StartCoroutine(testRemoteTarget1());
        endTestCaseGroup();
	}


	private IEnumerator testEffect(string effectName)
	{
		// The two pieces are two cells apart on both axes, (0,0) and (2,2).
		Vector3[] points = new Vector3[2] { Vector3.zero, new Vector3(2, 2) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData("RemoteAttack", 2, 4, effectName).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        // Only combat is overridden, so this defender also has power 2 and hp 4.
        startData[1].customize = chessmanData("AttackNearOne").toJson();
        resetBattlefield(startData);

        Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

		// With the defaults, power 2 and hp 4, the expected hp is 4 - 2 = 2 after one hit.
		test(cm2.hp, cm2.maxHp - cm1.power, "Chessman 1 should attack Chessman 2");
    }

	private IEnumerator testRemoteTarget1()
	{
		Vector3[] points = new Vector3[2] { Vector3.zero, new Vector3(2, 2) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // All defaults give RemoteAttack with power 2, hp 4 and the fireball effect, the same
        // setup as testEffect("fireball").
        startData[0].customize = chessmanData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData("AttackNearOne").toJson();
        resetBattlefield(startData);

        Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
        Chessman cm2 = gm.bf.unitController.getChessman(points[1]);

        yield return pass("heroIdle");

		test(cm2.hp, cm2.maxHp - cm1.power, "Chessman 1 should attack Chessman 2");
	}

    /// <summary>
    /// Unlike the other builders, it sets no type and no tags. A combat component with an effect
    /// param is added only when power is above zero. With power 0 the components array is never
    /// assigned, and the piece has no combat behaviour.
    /// </summary>
    private ChessmanData chessmanData(string combat = "RemoteAttack", float power = 2, float hp = 4, string effect = "fireball")
    {
        ChessmanData data = new ChessmanData();
        
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp =  hp;
        data.sp = 0;

        if (power > 0)
        {
            data.components = new ChessmanComponentData[1];
            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.UnitCombat;
            data.components[0].name = combat;
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param["effect"] = effect;
        }

        return data;
    }
}
