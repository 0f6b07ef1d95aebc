/*
 * Maps the old power to a new value.
 */
using UnityEngine;

public interface IModifyPower {
	float updatePower(float oldPower);
}
