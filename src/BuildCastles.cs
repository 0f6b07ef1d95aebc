/*
 * Lets a chessman build a castle on its own cell when it enters the battlefield alive. With no
 * castle on the cell, onReceiveEvent plays a one-second aura, creates a castle, summons it through
 * the UI controller and registers it with the castle controller. If a castle exists with style
 * None, that castle is released, given the same kind of data, summoned again and marked as taken
 * by the owner. Any other existing castle is left alone.
 */
using System;
using System.Collections;
using UnityEngine;

public class BuildCastles : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Castle style for the data. onAdd parses it from the style parameter ignoring case, and an
    /// unknown name makes Enum.Parse throw.
    /// </summary>
    private GamePlayCastle.Style style = GamePlayCastle.Style.Castle2;
    /// <summary>
    /// Both keep scores pass unchanged into CastleData; -1 is used unless the parameters set them.
    /// </summary>
    private float heroKeepScore = -1.0f;
    private float dungeonKeepScore = -1.0f;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("heroKeepScore"))
            {
                heroKeepScore = System.Single.Parse(_componentData.param["heroKeepScore"]);
            }
            if (_componentData.param.ContainsKey("dungeonKeepScore"))
            {
                dungeonKeepScore = System.Single.Parse(_componentData.param["dungeonKeepScore"]);
            }
            if (_componentData.param.ContainsKey("style"))
            {
                style = (GamePlayCastle.Style)Enum.Parse(typeof(GamePlayCastle.Style), _componentData.param["style"], true);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_build_castles_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_build_castle_desc");
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = e.sender as Chessman;
        if (c == _chessman && _chessman.hp > 0)
        {
            GamePlayCastle castle = null;
            if (!gm.bf.castleController.tryGetCastle(_chessman.point, out castle))
            {
                yield return StartCoroutine(performAnimation(gm));
                castle = gm.prefabCenter.createCastle();
                // getCastleData reads the owner's current point, so the data matches the cell the
                // castle is summoned onto.
                castle.init(getCastleData());
                yield return StartCoroutine(gm.uiController.summonCastle(castle, _chessman.point));
                gm.bf.castleController.tryAddCastle(castle, _chessman.point);
            }
            else if (castle.getStyle() == GamePlayCastle.Style.None)
            {
                yield return StartCoroutine(performAnimation(gm));
                // The existing castle object is reused: it is released, given fresh data and
                // summoned again in place.
                castle.release();
                castle.init(getCastleData());
                yield return StartCoroutine(gm.uiController.summonCastle(castle, _chessman.point));
                // A reused castle is marked taken by the owner, while a new castle is instead
                // added through tryAddCastle.
                castle.taken(_chessman);
            }
        }
        yield return null;
    }

    private IEnumerator performAnimation(GamePlayManager gm)
    {
        GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
        yield return new WaitForSeconds(1.0f);
    }

    private CastleData getCastleData()
    {
        CastleData data = new CastleData(heroKeepScore, 0, dungeonKeepScore, 0, style, _chessman.point);
        return data;
    }
}
