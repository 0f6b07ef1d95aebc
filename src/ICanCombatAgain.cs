/*
 * Lets an implementer report whether a unit may combat again.
 */
using UnityEngine;

public interface ICanCombatAgain {
    bool canCombatAgain();
}
