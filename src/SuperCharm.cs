/*
 * At battle start, while alive, charms one random living non-elite enemy. A heart effect plays at
 * this unit and a resonance effect at the target, then a 'Charmed' component of type BattleEnd is
 * added to the target and a unit position change is posted. With no eligible enemy nothing
 * happens. The component can be dispelled and shows no addon icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuperCharm : ChessmanComponent, IBattleStart {

    public override bool canBeDispelled() {
        return true;
    }

    public override string getAddonIconName() {
        return null;
    }

    public override ChessmanComponent.Type getComponentType() {
        return Type.BattleStart;
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_super_charm_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_super_charm_desc");
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (_chessman.hp > 0) {
            Chessman target = getTarget();
            if (target != null) {
                GamePlayManager gm = GamePlayManager.instance;
                GameObject heart = gm.resourcePool.getNextObject("pickup heart");
                heart.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
                yield return new WaitForSeconds(0.75f);

                GameObject fx = gm.resourcePool.getNextObject("skull resonance");
                fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
                yield return new WaitForSeconds(0.5f);

                ChessmanComponentData data = new ChessmanComponentData();
                // The Charmed component is added with BattleEnd type, with this chessman as
                // sender.
                data.type = Type.BattleEnd;
                data.name = "Charmed";
                target.addComponent(data, _chessman);
                // The position-change notice is posted right after the component is added to the
                // target.
                gm.bf.unitController.postUnitPositionChange();
            }
        }
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleStart, this);
    }

    private Chessman getTarget() {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> targets = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp,UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (targets == null) { return null; }

        for (int i = targets.Count - 1; i >= 0; --i) {
            // Dead and elite enemies are removed backward to keep indices valid; Random.Range then
            // picks uniformly among the rest.
            if (targets[i].hp <= 0 || targets[i].cm.isElite()) {
                targets.RemoveAt(i);
            }
        }
        if (targets.Count > 0) {
            return targets[Random.Range(0, targets.Count)];
        }
        return null;
    }
}
