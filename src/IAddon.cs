/*
 * Contract for an add-on attached to a Chessman, giving its priority, battle text, icon and dispel
 * rule.
 */
using UnityEngine;

public interface IAddon {
	void onAdd(Chessman chessman, object data, IAddonSender sender);
	int getAddonPriority();
	string getBattleTitle();
	string getBattleDescription();
	string getAddonIconName();
	Chessman getChessman();
	bool canBeDispelled();
}
