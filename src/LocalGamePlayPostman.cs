/*
 * Supplies the dungeon setup for local play. getDungeonData returns the dungeonData of a persisted
 * BattlefieldData record, and only when that read yields null does it log an error and build a
 * fixed fallback layout in code. The private helper returns a shuffled copy of a fixed pool of
 * chessman ids, four of each.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalGamePlayPostman : DungeonDataPostman
{
	public override DungeonData getDungeonData()
	{
		// A non-null record ends the method at once, and its dungeonData is returned as it stands,
		// even if that field is itself null.
		BattlefieldData data = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		if (data != null)
		{
			return data.dungeonData;
		}
		Debug.LogError("Cannot load dungeon data, use local data instead");

		DungeonData dungeonData = new DungeonData();
		dungeonData.dungeonStrategy = new DungeonData.StrategyData[1];
		dungeonData.dungeonStrategy[0] = new DungeonData.StrategyData();
		dungeonData.dungeonStrategy[0].name = "RandomStrategy";
		dungeonData.dungeonChessmanList = new string[]
		{
			"1",
			"1",
		};
		dungeonData.startPoints = null;
		dungeonData.startPoints = new DungeonChessmanStartData[2];
		dungeonData.startPoints[0] = new DungeonChessmanStartData("1", new Vector3(0, 2), DCPlayer.Camp.Dungeon);
		dungeonData.startPoints[1] = new DungeonChessmanStartData("1", new Vector3(4, 2), DCPlayer.Camp.Dungeon);
		dungeonData.castles = new CastleData[1];
		dungeonData.castles[0] = new CastleData(5, 0, 5, 0, GamePlayCastle.Style.Castle1, new Vector3(0, 2));
		// defaultCastle uses -1 in the first and third arguments and Style.None, unlike the one
		// real castle set up at (0,2).
		dungeonData.defaultCastle = new CastleData(-1, 0, -1, 0, GamePlayCastle.Style.None, Vector3.zero);

		dungeonData.heroLeaderList = new string[]
		{
			"hero_1",
			"hero_5:{\"sp\":6}"
		};

		dungeonData.heroChessmanList = new string[]
		{
			"1",
			"12",
			"{\"id\":\"2\"," +
			"\"components\":[" +
			"{" +
			"\"type\":\"ChessmanAction\"," +
			"\"name\":\"MoveToBattlefield\"" +
			"}," +
			"{" +
			"\"type\":\"UnitCombat\"," +
			"\"name\":\"CrossOne\"" +
			"}" + 
			"]" +
			"}",
			"1",
		};
		return dungeonData;
	}

	private string[] getRandomListForDemo()
	{
		List<string> choices = new List<string>(){
			"1","1","1","1",
			"2","2","2","2",
			"3","3","3","3",
			"4","4","4","4",
			"5","5","5","5",
			"8","8","8","8",
			"9","9","9","9",
		};
		// Each position is swapped with an index drawn from the whole list. The integer
		// Random.Range excludes its upper bound, so r stays between 0 and Count - 1.
		for (int i = 0; i < choices.Count; ++i)
		{
			int r = Random.Range(0, choices.Count);
			string tmp = choices[i];
			choices[i] = choices[r];
			choices[r] = tmp;
		}
		return choices.ToArray();
	}
}
