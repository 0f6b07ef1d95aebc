/*
 * Configures a sacrifice action whose effect is a move-to-battlefield implement, and shows the
 * required oblation count in its title and description.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class SacrificeAndMoveToBattlefield : SacrificeActionOnPoint
{
	public SacrificeAndMoveToBattlefield ()
	{
	}

	#region implement Addon

	/// <summary>
	/// Sets up the fields directly instead of calling the base onAdd. The implement is created by
	/// name, and ultimate and amount are read when present. A JSON-encoded param entry becomes the
	/// implement's own parameters, or null when absent.
	/// </summary>
	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		_chessman = chessman;
		_componentData = data as ChessmanComponentData;
		_implement = ScriptableObject.CreateInstance("ImpMoveToBattlefield") as ComponentImplement;
		if (_componentData.param != null && _componentData.param.ContainsKey("ultimate"))
        {
            _isUltimate = bool.Parse(_componentData.param["ultimate"]);
        }
		Dictionary<string, string> implParam;
		if (_componentData.param != null && _componentData.param.ContainsKey("param")) {
			implParam = JsonReader.Deserialize<Dictionary<string, string>> (_componentData.param ["param"]);
		}
		else{
			implParam = null;
		}
		_implement.init(chessman, this, implParam);

		if (_componentData.param != null && _componentData.param.ContainsKey ("amount")) {
			oblationAmount = int.Parse(_componentData.param["amount"]);
		}
	}

	#endregion implement Addon
	#region implement ComponentLauncher
	
	public override string getBattleTitle()
	{
		// {num} is replaced with the oblation amount in both the title and the description.
		return DCLocalization.instance.Get("battleinfo_sacrifice_and_move_title").Replace("{num}", oblationAmount.ToString());
	}
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_and_move_desc").Replace("{num}", oblationAmount.ToString());
	}

	#endregion implement ComponentLauncher
}
