/*
 * Sets up a point-targeted summon action by creating an ImpSummonUnit. It copies the keys that
 * implementation reads, including summonId, into a fresh dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonUnit : ActionOnPoint
{
	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		_chessman = chessman;
		_componentData = (data as ChessmanComponentData);
		_implement = (ScriptableObject.CreateInstance("ImpSummonUnit") as ComponentImplement);
		// Keys missing from the component data are left out, so ImpSummonUnit keeps its own
		// defaults such as summonId "1". The dictionary itself is never null, which
		// ImpSummonUnit.init relies on.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		if (_componentData.param != null)
		{
			if (_componentData.param.ContainsKey("ultimate"))
			{
				_isUltimate = bool.Parse(_componentData.param["ultimate"]);
			}
			if (_componentData.param.ContainsKey("battleTitleKey"))
			{
				dictionary.Add("battleTitleKey", _componentData.param["battleTitleKey"]);
			}
			if (_componentData.param.ContainsKey("battleDescKey"))
			{
				dictionary.Add("battleDescKey", _componentData.param["battleDescKey"]);
			}
			if (_componentData.param.ContainsKey("actionSP"))
			{
				dictionary.Add("actionSP", _componentData.param["actionSP"]);
			}
			if (_componentData.param.ContainsKey("iconSprite"))
			{
				dictionary.Add("iconSprite", _componentData.param["iconSprite"]);
			}
			if (_componentData.param.ContainsKey("summonId"))
			{
				dictionary.Add("summonId", _componentData.param["summonId"]);
			}
		}
		_implement.init(chessman, this, dictionary);
	}
}
