/// <summary>
/// Pairs a battle ID with its DungeonData.
/// </summary>
public class ServerDungeonData
{
	public string battleId;
	public DungeonData dungeonData;
}
