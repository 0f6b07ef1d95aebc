/*
 * Kills one weaker nearby enemy outright when its chessman enters the battlefield alive. trample
 * gathers adjacent enemies and drops the dead ones, the elite ones and those with power at least
 * equal to its own. It then picks one at random, plays a flash on it, sets its hp to 0 and passes
 * it to the dead flow with default damage data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trample : ChessmanComponent, IDidEnterBattlefield {
    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override string getBattleTitle() { // 踐踏
        return DCLocalization.instance.Get("battleinfo_trample_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_trample_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0f) {
            yield return StartCoroutine(trample(_chessman));
        }

        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    private IEnumerator trample(Chessman attackingChessman) {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> enemyList = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // Walks backwards so RemoveAt keeps unvisited indices valid. Example: with its own power
        // at 3, enemies with power 2 and 3 leave only the power-2 one.
        for (int i = enemyList.Count - 1; i >= 0; i--) {
            if (enemyList[i].hp <= 0f || enemyList[i].cm.isElite() || enemyList[i].power >= _chessman.power) {
                enemyList.RemoveAt(i);
            }
        }
        
        if (enemyList.Count > 0) {
            yield return new WaitForSeconds(0.5f);
            Chessman target = enemyList[Random.Range(0, enemyList.Count)];

            GameObject fx = gm.resourcePool.getNextObject("flash fx");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
            yield return new WaitForSeconds(0.5f);
            
            System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
            // hp is set to zero directly instead of calling takeDamage, and the damage data built
            // just before is what the dead flow receives.
            target.hp = 0f;
            gm.deadFlow.addDeadChessman(target, damageData);
        }
        yield return null;
    }
}
