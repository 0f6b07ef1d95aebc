/*
 * When its own chessman enters while alive, this component covers every chessman of the opposing
 * camp with a crystal effect in random order and then gives each one the LastAttack condition.
 * makeEnemiesTardy runs the sequence, while prepareFxObjects and preAnimation handle effects
 * before the per-enemy crystals appear. makeEnemiesTardy is virtual and protected, so a derived
 * class can replace the sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrostNova : ChessmanComponent, IDidEnterBattlefield
{
    public FrostNova()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_frost_nova_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_frost_nova_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(makeEnemiesTardy());
        }

        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected virtual IEnumerator makeEnemiesTardy()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // The opposing camp comes from the player who owns this chessman's camp. The list is not
        // filtered by hp.
        var enemyList = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (enemyList != null && enemyList.Count > 0)
        {
            // One ConditionData instance is passed to every enemy.
            ConditionData lastAttack = new ConditionData();
            lastAttack.name = "LastAttack";

            // Pulls one crystal per enemy from the pool and switches each one off before the
            // casting animation.
            prepareFxObjects(gm, enemyList.Count);
            yield return StartCoroutine(preAnimation(gm));

            Chessman tmp = null;
            // Swaps each position with a random index anywhere in the list, so crystals appear on
            // enemies in a random order. The effects are only visual, since every enemy still gets
            // the condition.
            for (int i = 0; i < enemyList.Count; ++i)
            {
                tmp = enemyList[i];
                int r = Random.Range(0, enemyList.Count);
                enemyList[i] = enemyList[r];
                enemyList[r] = tmp;
            }

            yield return new WaitForSeconds(0.3f);
            GameObject fx = null;
            for (int i = 0; i < enemyList.Count; ++i)
            {
                fx = gm.resourcePool.getNextObject("crystal01");
                fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemyList[i].point));
                // A random float delay of up to 0.3 seconds staggers the crystals.
                yield return new WaitForSeconds(Random.Range(0, 0.3f));
            }
            yield return new WaitForSeconds(0.5f);

            // Conditions are applied only after every crystal is shown and a 0.5-second pause.
            for (int i = 0; i < enemyList.Count; ++i)
            {
                enemyList[i].cm.addCondition(lastAttack, _chessman);
            }

        }
        yield return null;
    }

    /// <summary>
    /// Places a crystal on the caster's own point and waits while it shakes for half a second.
    /// </summary>
    protected IEnumerator preAnimation(GamePlayManager gm)
    {
        var fx = gm.resourcePool.getNextObject("crystal01");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
        yield return StartCoroutine(gm.uiController.shakePosition(fx, 0.5f));
    }

    protected void prepareFxObjects(GamePlayManager gm, int count)
    {
        var fxList = gm.resourcePool.getNextObject("crystal01", count);
        for (int i = 0; i < fxList.Count; ++i)
        {
            NGUITools.SetActiveSelf(fxList[i], false);
        }
    }
}
