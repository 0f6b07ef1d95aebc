/*
 * When its own chessman enters while alive, this component shakes the screen, drops a meteor
 * effect, shakes again and then damages every other living chessman in the list with power. onAdd
 * reads power, _activate and _deactivate manage the event subscription, and performDamage runs the
 * sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlameHell : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Defaults to 2.0 unless the "power" parameter overrides it in onAdd.
    /// </summary>
    private float power = 2.0f;

    public FlameHell()
        : base()
    { }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_flame_hell_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_flame_hell_desc").Replace("{num}", power.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("power"))
            power = float.Parse(_componentData.param["power"]);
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

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var c = e.sender as Chessman;
        // There is no check on the event type, so this relies on the component being registered
        // for DidEnterBattlefield alone.
        if (c == _chessman && _chessman.hp > 0)
        {
            GamePlayManager gm = GamePlayManager.instance;
            yield return StartCoroutine(performDamage(gm));
        }

        yield return null;
    }

    private IEnumerator performDamage(GamePlayManager gm)
    {
        var targets = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // The caster is taken out first, so it never damages itself.
        targets.Remove(_chessman);
        // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
        for (int i = targets.Count - 1; i >= 0; --i)
        {
            if (targets[i].hp <= 0)
            {
                targets.RemoveAt(i);
            }
        }

        yield return StartCoroutine(gm.uiController.shakeScreen(0.7f));
        var meteor = gm.resourcePool.getNextObject("meteor02");
        meteor.transform.parent = gm.bf.effectFolder;
        meteor.transform.localScale = Vector3.one;
        meteor.transform.position = Vector3.zero;
        // The meteor is spawned between the two shakes and left in place; each shake is awaited,
        // so damage starts only after the 4-second shake finishes.
        yield return StartCoroutine(gm.uiController.shakeScreen(4.0f));
        if (targets.Count > 0)
        {
            int lastIndex = targets.Count - 1;
            Hashtable damageData = null;
            // Every target except the last is started without waiting, so the hits resolve
            // together. For three targets, indices 0 and 1 run concurrently while index 2 is
            // awaited. The attacker passed is null.
            for (int i = 0; i < targets.Count - 1; ++i)
            {
                damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[i]);
                damageData["power"] = power;
                StartCoroutine(targets[i].takeDamage(null, damageData));
            }
            damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, targets[lastIndex]);
            damageData["power"] = power;
            yield return StartCoroutine(targets[lastIndex].takeDamage(null, damageData));
        }
        yield return null;
    }
}
