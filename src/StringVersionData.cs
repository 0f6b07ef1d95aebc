using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Versioned string table that starts at version -1 with an empty dictionary.
/// </summary>
public class StringVersionData
{
	public int version;
	public Dictionary<string, string> dictionary;
	
	public StringVersionData(){
		version = -1;
		dictionary = new Dictionary<string, string>();
	}
}
