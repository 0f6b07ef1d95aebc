/*
 * Describes a chessman component: its type, name and string-keyed string parameters.
 */
using System.Collections.Generic;

public class ChessmanComponentData : JsonData<ChessmanComponentData> {
	public ChessmanComponent.Type type;
	public string name;
	public Dictionary<string, string> param;

	public ChessmanComponentData() {
	}
}
