/*
 * A base Condition whose only change is that it cannot be dispelled.
 */
using UnityEngine;

public class AuraCondition : Condition {

	public AuraCondition() {}

	// ==========================================

	public override bool canBeDispelled() {
		return false;
	}

}
