/*
 * Builds the fixed dungeon setup for the first tutorial: 20 camp HP on each side, one strategy
 * with the same name as the Tutorial_1_Strategy class, a single dungeon chessman carrying
 * IntroCombatRule on BattleStart, and four hero chessmen whose first carries IntroStage on
 * StageStart.
 */
using UnityEngine;

public class TutorialGameplay1 : DungeonDataPostman
{
    public override DungeonData getDungeonData()
    {
        DungeonData dungeonData = new DungeonData();
        dungeonData.dungeonMaxCampHp = 20;
        dungeonData.playerMaxCampHp = 20;

        dungeonData.dungeonStrategy = new DungeonData.StrategyData[1];
        dungeonData.dungeonStrategy[0] = new DungeonData.StrategyData();
        dungeonData.dungeonStrategy[0].name = "Tutorial_1_Strategy";

        const string Combat_Rule = "1:{\"components\":[{ \"type\": \"BattleStart\", \"name\": \"IntroCombatRule\" }]}";
        dungeonData.dungeonChessmanList = new string[]
        {
            Combat_Rule,
        };
        // Both startPoints and heroLeaderList are set to null, not to empty arrays.
        dungeonData.startPoints = null;

        dungeonData.defaultCastle = new CastleData(-1, 0, -1, 0, GamePlayCastle.Style.None, Vector3.zero);

        dungeonData.heroLeaderList = null;

        const string Kill_You_Leader = "1:{\"components\":[{ \"type\": \"StageStart\", \"name\": \"IntroStage\" }]}";
        dungeonData.heroChessmanList = new string[]
        {
            Kill_You_Leader,
            "1", "1", "1",
        };
        dungeonData.bgmName = "battle 2";
        return dungeonData;
    }
}
