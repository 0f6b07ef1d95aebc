/*
 * Returns an integer used for combat targeting.
 */
using UnityEngine;

public interface IModifyCombatTarget {
    int wouldBeTarget();
}
