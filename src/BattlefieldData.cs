/// <summary>
/// Describes one battle for JSON serialization: identifiers, mission type, opposing player info,
/// dungeon and a status.
/// </summary>
public class BattlefieldData : JsonData<BattlefieldData> {
	public string battleId;
	public string groupName;
	public string missionName;
	public MissionPostman.MissionType missionType;
	public PlayerInfoData stranger;
	public DungeonData dungeonData;
	public BattlefieldData.BattleStatus status;

	public BattlefieldData() {
	}

	public enum BattleStatus : int {
		Init = 0,
		Ongoing = 1,
		Lose = 2,
		Win = 3,
	}
}
