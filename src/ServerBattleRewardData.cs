using System.Collections.Generic;

/// <summary>
/// Player record with rewards keyed by string.
/// </summary>
public class ServerBattleRewardData
{
	public PlayerData player;
	public Dictionary<string, RewardData> reward;
}
