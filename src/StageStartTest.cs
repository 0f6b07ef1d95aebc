/*
 * Registers for stage start events while active. On each event it only yields a single frame and
 * leaves the piece's state unchanged.
 */
using UnityEngine;
using System;
using System.Collections;

public class StageStartTest : ChessmanComponent, IStageStart
{
    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
    }
}
