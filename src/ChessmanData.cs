using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using JsonFx.Json;

/// <summary>
/// Static description of a chess piece (unit, item or leader) as the chess dictionary holds it.
/// Chessman.init turns it into a live piece and keeps it for deck editing.
/// </summary>
public class ChessmanData : JsonData<ChessmanData> {
	public string id;
	public string displayId;
	/// <summary>
	/// Localisation key of the piece's name.
	/// </summary>
	public string name;
	public string atlas;
	public string sprite;
	public string artist;
	public string description;
	public string avatarName;
	public string ultimateName;
	public string summonEffect;

	public Chessman.ChessmanType type;
	public Chessman.CombatIconType combatIconType;

	public float hp;
	public float maxHp;
	public float power;
	public float originalPower;
	public float sp;
	public float maxSp;

	public int limit;
	public int rankLimit;
	public int rarity;
	public int sell;
	public int quality;

	public string[] tag;
	public ChessmanComponentData[] components;
	public ConditionData[] conditions;

	public ChessmanData() {
	}

	public string dialogTitleText() {
		return DCLocalization.instance.Get(name);
	}

	public string getChessId() {
		return getChessId(id);
	}

	/// <summary>
	/// Reduces an id in any of ResourceLoader.getChessmanData's three forms to its dictionary key:
	/// a plain key is itself, "key:{json}" gives key, and "{json}" gives the JSON's "id".
	/// </summary>
	public static string getChessId(string id) {
		if (string.IsNullOrEmpty(id))
			return id;
		if (id[0] == '{')
			return JsonReader.Deserialize<ChessmanData>(id).id;
		Match match = Regex.Match(id, @"^(\w+):(.+)");
		return match.Success ? match.Groups[1].Value : id;
	}

	/// <summary>
	/// Same lookup as Chessman.getComponents: null when T has no mapped component type or no
	/// component data of that type.
	/// </summary>
	public List<ChessmanComponentData> getComponents<T>() {
		ChessmanComponent.Type checkType;
		if (components == null || !ChessmanComponent.TypeMapping.TryGetValue(typeof(T), out checkType))
			return null;
		List<ChessmanComponentData> retList = new List<ChessmanComponentData>();
		for (int i = 0; i < components.Length; ++i) {
			if (components[i].type == checkType)
				retList.Add(components[i]);
		}
		return retList.Count > 0 ? retList : null;
	}

	/// <summary>
	/// Returns a new copy of original with every field present in patch put over it. A reference
	/// field counts as present when non-null, a number or enum when not its default, since the JSON
	/// cannot tell a missing key from a zero one. original, the cached entry, is left unchanged.
	/// </summary>
	public static ChessmanData overwrite(ChessmanData original, ChessmanData patch) {
		return merge(original, patch, false);
	}

	/// <summary>
	/// Like overwrite, but patch's components, conditions and tags are added after the original's
	/// instead of replacing them.
	/// </summary>
	public static ChessmanData extend(ChessmanData original, ChessmanData patch) {
		return merge(original, patch, true);
	}

	private static ChessmanData merge(ChessmanData original, ChessmanData patch, bool append) {
		ChessmanData result = (ChessmanData)original.MemberwiseClone();
		ChessmanData blank = new ChessmanData();
		foreach (FieldInfo field in typeof(ChessmanData).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			object value = field.GetValue(patch);
			if (!Equals(value, field.GetValue(blank)))
				field.SetValue(result, value);
		}
		if (append) {
			result.tag = concat(original.tag, patch.tag);
			result.components = concat(original.components, patch.components);
			result.conditions = concat(original.conditions, patch.conditions);
		}
		// Arrays and their items are copied, so later changes to the result never reach original.
		result.tag = copy(result.tag, t => t);
		result.components = copy(result.components, c => new ChessmanComponentData {
			type = c.type, name = c.name, param = copy(c.param) });
		result.conditions = copy(result.conditions, c => new ConditionData {
			name = c.name, param = copy(c.param) });
		return result;
	}

	private static T[] concat<T>(T[] first, T[] second) {
		if (first == null || second == null)
			return first ?? second;
		T[] result = new T[first.Length + second.Length];
		first.CopyTo(result, 0);
		second.CopyTo(result, first.Length);
		return result;
	}

	private static T[] copy<T>(T[] array, Converter<T, T> copyItem) where T : class {
		return array == null ? null : Array.ConvertAll(array, item => item == null ? null : copyItem(item));
	}

	private static Dictionary<string, string> copy(Dictionary<string, string> param) {
		return param == null ? null : new Dictionary<string, string>(param);
	}
}
