/*
 * Builds the board setup for the second tutorial battle and supplies a dungeon strategy that does
 * nothing. getDungeonData fills in castle hp, three dungeon-camp chessmen and one hero-camp
 * chessman, one castle, the hero leaders and hand, and the music name. The strategy array holds
 * only the name Tutorial_2_Strategy, which matches the class declared below.
 */
using Nomads;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TutorialGameplay2 : DungeonDataPostman {
	
	public override DungeonData getDungeonData() {
		DungeonData dungeonData = new DungeonData();
		
		//城堡血量
		dungeonData.dungeonMaxCampHp = 20f;
		dungeonData.playerMaxCampHp = 20f;
		
		//策略板資訊
		dungeonData.dungeonStrategy = new DungeonData.StrategyData [1];
		dungeonData.dungeonStrategy[0] = new DungeonData.StrategyData();
		dungeonData.dungeonStrategy[0].name = "Tutorial_2_Strategy";
		
		dungeonData.dungeonChessmanList = null;
		
		dungeonData.startPoints = new DungeonChessmanStartData[4];
		dungeonData.startPoints[0] = new DungeonChessmanStartData("1", new Vector3(1,4), DCPlayer.Camp.Dungeon);
		dungeonData.startPoints[1] = new DungeonChessmanStartData("1", new Vector3(2,4), DCPlayer.Camp.Dungeon);
		// Id 1 with a JSON hp override of 2 at (3,3), the point whose flags DCTutorial2 rewires
		// for its skill step. The hero chessman at (1,3) and the castle at (2,3) are the points
		// its sacrifice steps use.
		dungeonData.startPoints[2] = new DungeonChessmanStartData("1:{ \"hp\": 2 }", new Vector3(3,3), DCPlayer.Camp.Dungeon);
		dungeonData.startPoints[3] = new DungeonChessmanStartData("1", new Vector3(1,3), DCPlayer.Camp.Hero);
		
		dungeonData.castles = new CastleData[1];
		dungeonData.castles[0] = new CastleData(6,0,6,0,GamePlayCastle.Style.Castle1, new Vector3(2,3));
		dungeonData.defaultCastle = new CastleData(-1,0,-1,0,GamePlayCastle.Style.None, Vector3.zero);
		
		//英雄
		dungeonData.heroLeaderList = new string[2];
		dungeonData.heroLeaderList[0] = "hero_1";
		// The second leader carries an sp override of 3; DCTutorial2 drives leader index 1 in its
		// skill step.
		dungeonData.heroLeaderList[1] = "hero_1:{ \"sp\": 3 }";
		dungeonData.heroChessmanList = new string[4];
		dungeonData.heroChessmanList[0] = "12";
		dungeonData.heroChessmanList[1] = "12";
		dungeonData.heroChessmanList[2] = "12";
		dungeonData.heroChessmanList[3] = "12";
		
		
		//BGM
		dungeonData.bgmName = "battle 2";
		
		return dungeonData;
	}
}

public class Tutorial_2_Strategy: DCScriptBase, IDungeonStrategy {
	/// <summary>
	/// Every member does nothing: init ignores its input, checkCurrentChessman accepts any
	/// chessman, skipStrategy never skips and playChessman yields one null frame without playing.
	/// </summary>
	public void init(string[] chesspieces, Dictionary<string, string> param, float skipRate) {
		
	}
	
	public bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman) {
		return true;
	}
	
	public bool skipStrategy() {
		return false;
	}
	
	public IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman) {
		yield return null;
	}
}
