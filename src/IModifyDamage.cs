/*
 * Returns a modified version of a damage data Hashtable.
 */
using UnityEngine;
using System.Collections;

public interface IModifyDamage {
	Hashtable modifyDamageData(Hashtable willTakeDamageData);
}
