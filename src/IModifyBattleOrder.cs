/*
 * Supplies an integer battle order offset.
 */
using UnityEngine;

public interface IModifyBattleOrder {
	int getOrderOffset();
}
