/// <summary>
/// Bundles a PlayerData record with a RewardData record.
/// </summary>
public class PlayerAndRewardData
{
	public PlayerData player;
	public RewardData reward;
}
