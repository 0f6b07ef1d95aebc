/*
 * When its own chessman enters while alive, this component heals every living chessman of its own
 * camp, itself included, by amount. It shows a light effect on each chessman for one second, stops
 * the effects and then adds the hp and pops a heal number. onAdd reads amount, and _activate and
 * _deactivate manage the DidEnterBattlefield subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealingWind : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Defaults to 1 unless the "amount" parameter overrides it. The same value is added to hp and
    /// shown on the heal number.
    /// </summary>
    private float amount = 1f;

    public HealingWind()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("amount"))
            amount = float.Parse(_componentData.param["amount"]);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_healing_wind_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_healing_wind_desc").Replace("{num}", amount.ToString());
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield
            && c == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(healFriends());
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

    private IEnumerator healFriends()
    {
        GamePlayManager gm = GamePlayManager.instance;
        var friendList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // Walks backwards so RemoveAt does not skip entries. Only chessmen with hp above zero are
        // healed.
        for (int i = friendList.Count - 1; i >= 0; --i)
        {
            if (friendList[i].hp <= 0)
            {
                friendList.RemoveAt(i);
            }
        }

        if (friendList.Count > 0)
        {
            // Requests one pooled effect per friend, so the index in fxList matches the index in
            // friendList.
            var fxList = gm.resourcePool.getNextObject("circular light", friendList.Count);
            for (int i = 0; i < friendList.Count; ++i)
            {
                fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(friendList[i].point));
            }

            yield return new WaitForSeconds(1.0f);

            for (int i = 0; i < fxList.Count; ++i)
            {
                // Particles are stopped before the heal is applied, so the healing numbers appear
                // as the light fades.
                fxList[i].GetComponent<ParticleSystem>().Stop();
            }

            for (int i = 0; i < friendList.Count; ++i)
            {
                // The amount is added directly to hp. For example, a chessman at 3 hp with amount
                // 1 goes to 4.
                friendList[i].hp += amount;
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
                number.transform.localPosition = gm.bf.pointToLocalPosition(friendList[i].point);
                // The label shows amount with default formatting, so 1.5 appears as "1.5".
                number.label.text = string.Format("{0}", amount);
                number.jump();
            }
        }
        yield return null;
    }
}
