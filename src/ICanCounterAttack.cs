/*
 * Lets an implementer report whether counter-attacking is allowed.
 */
using UnityEngine;

public interface ICanCounterAttack {
	bool canCounterAttack();
}
