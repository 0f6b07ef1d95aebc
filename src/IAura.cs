/*
 * Lets an aura react to a unit position change notification and return a bool.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IAura {
	bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo);
}
