/*
 * Moves a chessman to the opposing camp for a time. onAdd swaps its camp right after the base
 * setup. When a BattleEnd event arrives, the component flashes, swaps the camp back, removes
 * itself and posts a unit position change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Charmed : ChessmanComponent, IBattleEnd
{
    public override bool canBeDispelled()
    {
        return true;
    }

    public override string getAddonIconName()
    {
        return null;
    }

    public override ChessmanComponent.Type getComponentType()
    {
        return Type.BattleEnd;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_charmed_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_charmed_desc");
    }

    override public void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        GamePlayManager gm = GamePlayManager.instance;
        base.onAdd(chessman, data, sender);
        // Swapping to againstCamp is its own inverse, which lets onReceiveEvent restore the camp
        // the same way.
        _chessman.camp = gm.getPlayer(_chessman.camp).againstCamp;
    }

    /// <summary>
    /// Reacts to any BattleEnd event without checking who sent it.
    /// </summary>
    override public IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        GameObject fx = gm.resourcePool.getNextObject("flash");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
        yield return new WaitForSeconds(0.5f);
        _chessman.camp = gm.getPlayer(_chessman.camp).againstCamp;
        // Removing itself ends the effect after the single swap back.
        _chessman.removeComponent(this);
        gm.bf.unitController.postUnitPositionChange();
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }
}
