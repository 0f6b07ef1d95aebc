/// <summary>
/// Smelt recipe: target ID, material IDs and cost.
/// </summary>
public class SpecialSmeltData{
	public string targetId;
	public string[] material;
	public int cost;
}
