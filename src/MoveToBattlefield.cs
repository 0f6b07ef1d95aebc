/*
 * ActionOnPoint variant whose effect is always the implement type named "ImpMoveToBattlefield". It
 * ignores any "name" param and reports null battle title and description.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class MoveToBattlefield : ActionOnPoint
{
	public override string getBattleTitle()
	{
		return null;
	}
	
	public override string getBattleDescription()
	{
		return null;
	}
	
	/// <summary>
	/// Does not call base.onAdd, so it sets _chessman and _componentData itself. Unlike the base,
	/// it tolerates a null param dictionary: "ultimate" and "param" are simply skipped and init
	/// receives null.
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
		
		Dictionary<string, string> implementParam;
		
		if (_componentData.param != null && _componentData.param.ContainsKey("param"))
		{
			implementParam = JsonReader.Deserialize<Dictionary<string, string>>(_componentData.param["param"]);
		}
		else
		{
			implementParam = null;
		}
		
		_implement.init(chessman, this, implementParam);
	}
}
