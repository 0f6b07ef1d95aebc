/*
 * Turns the inherited heal into a self-heal: the owner is the only target and is chosen only while
 * damaged. `amount` comes from the base class and fills the title and description.
 */
using UnityEngine;
using System.Collections.Generic;

public class Regeneration : Heal {

    public Regeneration() {
    }

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_regeneration_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_regeneration_desc").Replace("{num}", amount.ToString());
    }

    /// <summary>
    /// Ignores the ally list. At or above max HP it returns null, which leaves the base heal with
    /// no target.
    /// </summary>
    protected override Chessman getHealTarget(List<Chessman> allise) {
        if (_chessman.hp >= _chessman.maxHp) {
            return null;
        }
        return _chessman;
    }
}
