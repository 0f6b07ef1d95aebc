/// <summary>
/// Bundles a PlayerData record with a PlayerMissionData record.
/// </summary>
public class PlayerAndMissionData
{
	public PlayerData player;
	public PlayerMissionData missionData;
}
