/*
 * Maps the old max HP to a new value.
 */
using UnityEngine;

public interface IModifyMaxHp {
	float updateMaxHp(float oldMaxHp);
}
