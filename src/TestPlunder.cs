/*
 * Plays a unit whose Plunder component is typed DidEnterBattlefield onto (2,2) among chest
 * positions, once from the hero's hand and once from the dungeon's for each chest layout. Each
 * coroutine resets the battlefield and chest map, loads one plunder card into the acting side's
 * hand, passes to heroIdle and then plays the card. The two groups run in sequence under
 * startTest: vacancy layouts leave (2,2) without a chest, and chest-place layouts put one there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPlunder : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test when on vacancy");
		yield return StartCoroutine(testWhenOnVacancy1());
		yield return StartCoroutine(testWhenOnVacancy2());
		endTestCaseGroup();

		startTestCaseGroup("Test when on chest place");
		yield return StartCoroutine(testWhenOnChestPlace1());
        yield return StartCoroutine(testWhenOnChestPlace2());
		endTestCaseGroup();
	}

	System.Collections.IEnumerator testWhenOnVacancy1()
	{
		Vector3[] chessmanPoints = new Vector3[]{
			new Vector3(2f, 2f)		// The plunder"
		};
		// These eight points lie on the two diagonals from (0,0) to (4,4) and from (0,4) to (4,0),
		// with the centre (2,2) left out. The plunder therefore lands on an empty square ringed by
		// chests.
		Vector3[] chestPoints = new Vector3[]{
			new Vector3(0f, 0f),
			new Vector3(1f, 1f),
			new Vector3(0f, 4f),
			new Vector3(1f, 3f),
			
			new Vector3(3f, 1f),
			new Vector3(4f, 0f),
			new Vector3(3f, 3f),
			new Vector3(4f, 4f)
		};
		resetBattlefield();
		resetChestMap(chestPoints);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(plunderChessmanData(2f, 4f, 4f));
		resetHeroHand(heroHand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, chessmanPoints[0], 0);
	}
	
    System.Collections.IEnumerator testWhenOnVacancy2()
	{
		Vector3[] chessmanPoints = new Vector3[]{
			new Vector3(2f, 2f)		// The plunder"
		};
		Vector3[] chestPoints = new Vector3[]{
			new Vector3(0f, 0f),
			new Vector3(1f, 1f),
			new Vector3(0f, 4f),
			new Vector3(1f, 3f),
			
			new Vector3(3f, 1f),
			new Vector3(4f, 0f),
			new Vector3(3f, 3f),
			new Vector3(4f, 4f)
		};
		resetBattlefield();
		resetChestMap(chestPoints);

		var dungeonHand = new List<ChessmanData>();
		dungeonHand.Add(plunderChessmanData(2f, 4f, 4f));
		resetDungeonHand(dungeonHand);

		yield return pass("heroIdle");
		// The dungeon variant plays through playDungeonHandOn instead of playHandChessmanOn; the
		// layout matches testWhenOnVacancy1.
		yield return playDungeonHandOn(0, chessmanPoints[0], 0);
    }

    System.Collections.IEnumerator testWhenOnChestPlace1()
	{		
		Vector3[] chessmanPoints = new Vector3[]{
			new Vector3(2f, 2f)		// The plunder"
		};
		// Adding (2,2) completes both diagonals to nine chests, so the played unit lands directly
		// on a chest.
		Vector3[] chestPoints = new Vector3[]{
			new Vector3(0f, 0f),
			new Vector3(1f, 1f),
			new Vector3(0f, 4f),
			new Vector3(1f, 3f),
			new Vector3(2f, 2f),	// In the chessman move");

		   new Vector3(3f, 1f),
			new Vector3(4f, 0f),
			new Vector3(3f, 3f),
			new Vector3(4f, 4f)
		};
		resetBattlefield();
		resetChestMap(chestPoints);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(plunderChessmanData(2f, 4f, 4f));
		resetHeroHand(heroHand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, chessmanPoints[0], 0);
	}
	
	System.Collections.IEnumerator testWhenOnChestPlace2()
	{
		Vector3[] chessmanPoints = new Vector3[]{
			new Vector3(2f, 2f)		// The plunder"
		};
		Vector3[] chestPoints = new Vector3[]{
			new Vector3(0f, 0f),
			new Vector3(1f, 1f),
			new Vector3(0f, 4f),
			new Vector3(1f, 3f),
			new Vector3(2f, 2f),	// In the chessman move");

		   new Vector3(3f, 1f),
			new Vector3(4f, 0f),
			new Vector3(3f, 3f),
			new Vector3(4f, 4f)
		};
		resetBattlefield();
		resetChestMap(chestPoints);

		var dungeonHand = new List<ChessmanData>();
		dungeonHand.Add(plunderChessmanData(2f, 4f, 4f));
		resetDungeonHand(dungeonHand);

		yield return pass("heroIdle");
		yield return playDungeonHandOn(0, chessmanPoints[0], 0);
	}

    /// <summary>
    /// hp and maxHp are taken separately so a card could start damaged; every call here passes
    /// power 2 with hp 4 of 4. The card has MoveToBattlefield and Plunder but no UnitCombat.
    /// </summary>
    ChessmanData plunderChessmanData(float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Plunder";
		
		return data;
	}
}
