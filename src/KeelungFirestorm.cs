/*
 * At each battle end, the holder calls down a firestorm that damages every living enemy by a
 * random amount. The damage range is minPower to maxPower until a chessman with the lead-actor tag
 * is known to be in a graveyard; after that it is newMinPower to newMaxPower. That state is
 * recomputed at each activation by searching both graveyard stacks. It is also set when a tagged
 * chessman other than the holder leaves the battlefield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeelungFirestorm : ChessmanComponent, IBattleEnd {
    /// <summary>
    /// True once a tagged chessman is known to be in a graveyard; getPower then uses the higher
    /// damage range.
    /// </summary>
    protected bool isTargetInGraveyard;
	protected string targetTagName = "tag_rainy_keelung_lead_actor";
	private float minPower;
	private float maxPower = 1f;
	private float newMinPower = 1f;
	private float newMaxPower = 2f;

	public KeelungFirestorm()
		: base() {

	}

	public override bool canBeDispelled() {
		return true;
	}

	public override string getAddonIconName() {
        //remove addon icon
		return null;
	}

    public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_keelung_firestorm_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string t = string.Format(loc.Get("tag_format"), loc.Get("tag_rainy_keelung_lead_actor"));
		return loc.Get("battleinfo_keelung_firestorm_desc")
            .Replace("{tag_rainy_keelung_lead_actor}", t)
			.Replace("{min}", minPower.ToString())
			.Replace("{max}", maxPower.ToString())
			.Replace("{newMin}", newMinPower.ToString())
			.Replace("{newMax}", newMaxPower.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("minPower")) {
				minPower = float.Parse(param["minPower"]);
			}
			if (param.ContainsKey("maxPower")) {
				maxPower = float.Parse(param["maxPower"]);
			}
			if (param.ContainsKey("newMinPower")) {
				newMinPower = float.Parse(param["newMinPower"]);
			}
			if (param.ContainsKey("newMaxPower")) {
				newMaxPower = float.Parse(param["newMaxPower"]);
			}
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		// A holder with no hp left ignores every event.
		if (_chessman.hp <= 
			0f) { 
			yield break;
		}
        if (e.type == ChessmanComponent.Type.LeaveBattlefield) {
            Chessman c = e.sender as Chessman;
            if (c != _chessman && c.hasTag(targetTagName)) {
                isTargetInGraveyard = true;
            }
        } else if(e.type == ChessmanComponent.Type.BattleEnd) {
            yield return StartCoroutine(onBattleEnd(e));
        }
		yield return null;
		yield break;
	}

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);

        isTargetInGraveyard = findTargetInGraveyard(gm);
        // LeaveBattlefield is watched only while no tagged chessman has been found; _deactivate
        // unregisters it either way.
        if (!isTargetInGraveyard) {
            gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
        }
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
	}

    protected bool findTargetInGraveyard(GamePlayManager gm) {
        return findTargetInTransform(gm.heroGraveyardStack.transform)
            || findTargetInTransform(gm.dungeonGraveyardStack.transform);
    }

    protected bool findTargetInTransform(Transform t) {
        // The true argument includes inactive children, so chessmen whose objects are disabled in
        // the stack are still found.
        Chessman[] all = t.GetComponentsInChildren<Chessman>(true);
        if (all != null) {
            for (int i = 0; i < all.Length; i++) {
                if (all[i].hasTag(targetTagName)) {
                    return true;
                }
            }
        }
        return false;
    }

	protected virtual IEnumerator onBattleEnd(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
        List<Chessman> enemies = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (enemies == null) {
            yield break;
        }
        // Dead enemies are removed in place; if none are left, the firestorm is skipped entirely.
        for (int i = enemies.Count - 1; i >= 0; i--) {
            if (enemies[i].hp <= 0f) {
                enemies.RemoveAt(i);
            }
        }
        if (enemies.Count == 0) {
            yield break;
        }
        yield return StartCoroutine(waitForFireStorm(gm));
        yield return StartCoroutine(runDamageFlow(gm, enemies));

	}

    private IEnumerator waitForFireStorm(GamePlayManager gm) {
        GameObject fx = gm.resourcePool.getNextObject("magic aura b runic");
        DCExtension.placeIn(fx, gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0f));
        // The aura effect plays at the holder's point for one second before the firestorm starts.
        yield return new WaitForSeconds(1f);

        GameObject effect = gm.resourcePool.getNextObject("firestorm");
        effect.transform.parent = gm.bf.effectFolder;
        effect.transform.localScale = Vector3.one;

        Firestorm firestorm = effect.GetComponent<Firestorm>();
        yield return firestorm.startEffect(gm.bf.effectFolder, gm.uiController.gameplayPanel.gameObject);
        // The firestorm object is hidden only after its startEffect has been yielded.
        NGUITools.SetActiveSelf(effect, false);
    }

    private IEnumerator runDamageFlow(GamePlayManager gm, List<Chessman> targets) {
        // Damage data, with a fresh random power for each target, is built for all targets before
        // any damage starts.
        List<Hashtable> dataList = new List<Hashtable>(targets.Count);
        for (int i = 0, count = targets.Count; i < count; i++) {
            Hashtable data = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[i]);
            data["power"] = this.getPower();
            dataList.Add(data);
        }
        int lastIndex = targets.Count - 1;
        // Every target except the last takes damage in a coroutine run on the manager without
        // waiting. Only the last one is awaited, so the flow ends when its damage finishes;
        // onBattleEnd guarantees at least one target.
        for (int i = 0; i < targets.Count - 1; i++) {
            gm.StartCoroutine(targets[i].takeDamage(null, dataList[i]));
        }
        yield return StartCoroutine(targets[lastIndex].takeDamage(null, dataList[lastIndex]));
    }

    private float getPower() {
        if (isTargetInGraveyard) {
            // The int overload of Random.Range excludes its upper bound, hence the +1, and
            // fractional bounds are truncated. With the defaults this gives 0 or 1, or 1 or 2 once
            // the tag was found.
            return UnityEngine.Random.Range((int)newMinPower, (int)newMaxPower + 1);
        }
        return UnityEngine.Random.Range((int)minPower, (int)maxPower + 1);
    }
}
