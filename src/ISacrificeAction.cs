/*
 * Holds the sacrificed chessmen and an oblation amount; adding one returns a bool.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ISacrificeAction {
    int getOblationAmount();
    List<Chessman> getSacrificeList();
    bool addOblation(Chessman oblation);
    void removeOblation(Chessman oblation);
}
