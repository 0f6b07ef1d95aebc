using JsonFx.Json;

/// <summary>
/// Version number and special smelt recipe list; version starts at -1.
/// </summary>
public class SmeltVersionData
{
	public int version;
	public SpecialSmeltData[] result;
	
	public SmeltVersionData(){
		version = -1;
		
	}
}
