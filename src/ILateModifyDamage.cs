/*
 * Adjusts damage data late and can pre-calculate it, in both cases as Hashtables.
 */
using UnityEngine;
using System.Collections;

public interface ILateModifyDamage {
	Hashtable lateModifyDamageData(Hashtable damageData);
	Hashtable preCalculateDamage(Hashtable damageData);
}
