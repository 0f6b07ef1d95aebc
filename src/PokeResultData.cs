/// <summary>
/// Bundles a PlayerData record with a PokeGameData record.
/// </summary>
public class PokeResultData
{
	public PlayerData player;
	public PokeGameData pokeGame;
}
