/*
 * Sets a chessman's keep score to zero and cannot be dispelled. The optional "showDescription"
 * parameter can hide the battle title and description by making both return null, and same-weight
 * copies merge by _mergeByLast.
 */
using UnityEngine;

public class NoMorale : Condition, IModifyMorale {
	private bool showDescription = true;

	public override int getWeight () {
		return 100;
	}

	public override Category getCategory() {
		return Category.ModifyMorale;
	}

	public override bool canBeDispelled () {
		return false;
	}

	public override string getBattleTitle () {
		if (showDescription) {
			return DCLocalization.instance.Get("battleinfo_no_morale_title");
		} else {
			return null;
		}
	}

	public override string getBattleDescription ()
	{
		if (showDescription) {
			return DCLocalization.instance.Get("battleinfo_no_morale_desc");
		} else {
			return null;
		}
	}

	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);

		if (_conditionData.param != null && _conditionData.param.ContainsKey("showDescription")) {
			// bool.Parse accepts "true" or "false" in any letter case and throws on other text.
			showDescription = bool.Parse(_conditionData.param["showDescription"]);
		}
	}

	public override System.Collections.Generic.List<Condition> mergeSameWeight (System.Collections.Generic.List<Condition> conditionWithSameWeight)
	{
		return _mergeByLast(conditionWithSameWeight);
	}

	public float modifyKeepScore (float originalScore, float score)
	{
		// Both inputs are ignored, so any score becomes 0.
		return 0;
	}
}
