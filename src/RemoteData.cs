using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Server reply holding a string result map, error text and a response status.
/// </summary>
public class RemoteData : JsonData<RemoteData> {
	public enum Responce {
		OK,
		NetworkError,
		ServerError,
		ParsingError
	}
	
    public Dictionary<string, string> result;
	public string error;
	public Responce responce;
}
