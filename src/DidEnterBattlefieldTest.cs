/*
 * Subscribes to DidEnterBattlefield while active but does nothing with any event it receives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DidEnterBattlefieldTest : ChessmanComponent, IDidEnterBattlefield
{
    public DidEnterBattlefieldTest()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
    }

    /// <summary>
    /// Whatever the event, it only yields a single frame.
    /// </summary>
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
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
};
