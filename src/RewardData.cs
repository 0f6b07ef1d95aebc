/// <summary>
/// Reward amounts by kind, plus chesspiece IDs, convertible to JSON.
/// </summary>
public class RewardData : JsonData<RewardData>
{
	public int exp;
	public int coin;
	public string[] chesspieces;
	public int gem;
	public int team;
	public int stamina;
	public int friend;
	public int box;
}
