/*
 * Grants the DefenseOneTurn condition when a leader skill fires, as long as this piece is alive.
 * It gathers three groups from its camp: living allies near it, living allies carrying a
 * Protection component, and living allies near any carrier. Overlaps are removed so each piece
 * sits in one group. If any group is non-empty, castDefenseOneTurn plays a casting animation with
 * glows on this piece and the carriers, adds the condition with reduceAmount to every gathered
 * piece, then stops the effects. Both casting helpers receive the same carrier list, so
 * stopCasting finds the components startCasting added.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ProtectingMagic : ChessmanComponent, IOnLeaderSkill
{
    /// <summary>
    /// Damage reduction passed into DefenseOneTurn. The reduceAmount parameter overrides the
    /// default of 1.
    /// </summary>
    private float reduceAmount = 1;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);

        if (_componentData.param != null && _componentData.param.ContainsKey("reduceAmount"))
        {
            reduceAmount = float.Parse(_componentData.param["reduceAmount"]);
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_protecting_magic_title")
            .Replace("{num}", reduceAmount.ToString());
    }

    /// <summary>
    /// Fills {num} in the one-turn defense title with the reduction, then nests that title into the
    /// description's {defense_oneturn} placeholder.
    /// </summary>
    public override string getBattleDescription()
    {
        var localization = DCLocalization.instance;
        string desc = localization.Get("battleinfo_protecting_magic_desc");
        string sub = localization.Get("battleinfo_defense_oneturn_title")
            .Replace("{num}", reduceAmount.ToString());
        desc = desc.Replace("{defense_oneturn}", sub);
        return desc;
    }

    public override string getAddonIconName()
    {
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var gm = GamePlayManager.instance;

        // Acts only on leader-skill events, and only while this piece has hp above zero.
        if (e.type == Type.OnLeaderSkill && _chessman.hp > 0)
        {
            List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point,
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

            if (nearAllyList != null && nearAllyList.Count > 0)
            {
                // Backward loops let RemoveAt drop dead pieces without skipping the next entry.
                for (int i = nearAllyList.Count - 1; i >= 0; i--)
                {
                    if (nearAllyList[i].hp <= 0)
                    {
                        nearAllyList.RemoveAt(i);
                    }
                }
            }

            List<Chessman> protectionList = getProtectionList(gm);

            if (protectionList != null && protectionList.Count > 0)
            {
                for (int i = protectionList.Count - 1; i >= 0; i--)
                {
                    // Carriers already near this piece are dropped, since the first group already
                    // covers them.
                    if (protectionList[i].hp <= 0 || nearAllyList.Contains(protectionList[i]))
                    {
                        protectionList.RemoveAt(i);
                    }
                }
            }

            List<Chessman> nearProtectionList = getNearProtectionList(gm);

            if (nearProtectionList != null && nearProtectionList.Count > 0)
            {
                for (int i = nearProtectionList.Count - 1; i >= 0; i--)
                {
                    // Priority order is near-self, then carriers, then near-carrier. A piece in an
                    // earlier group is removed from later ones, so it gets the condition once.
                    if (nearProtectionList[i].hp <= 0 || 
                        nearAllyList.Contains(nearProtectionList[i]) || 
                        protectionList.Contains(nearProtectionList[i]))
                    {
                        nearProtectionList.RemoveAt(i);
                    }
                }
            }
            
            if((nearAllyList!=null && nearAllyList.Count>0) ||
                (protectionList!=null && protectionList.Count>0) ||
                (nearProtectionList!=null && nearProtectionList.Count>0))
            {
                // Group order matters: castDefenseOneTurn treats index 1 as the Protection
                // carriers for the casting effects.
                yield return StartCoroutine(castDefenseOneTurn(gm, new List<Chessman>[] { nearAllyList, protectionList, nearProtectionList }));
            }
        }

        yield return null;
    }

    protected override void _activate()
    {
        var gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.OnLeaderSkill, this);
    }

    protected override void _deactivate()
    {
        var gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.OnLeaderSkill, this);
    }

    /// <summary>
    /// Compares exact runtime types, so a subclass of Protection among the piece's IBattleStart
    /// components does not count.
    /// </summary>
    private bool isProtection(Chessman chessman)
    {
        var startCompList = chessman.getComponents<IBattleStart>();
        if(startCompList!=null && startCompList.Count>0)
        {
            for(int i = 0; i < startCompList.Count; i++)
            {
                if (startCompList[i].GetType() == typeof(Protection))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The roster is walked from the end, so carriers come out in reverse roster order. An empty
    /// roster gives an empty list, never null.
    /// </summary>
    private List<Chessman> getProtectionList(GamePlayManager gm)
    {
        List<Chessman> result = new List<Chessman>();
        List < Chessman > allyList =
            gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allyList != null && allyList.Count > 0)
        {
            for (int i = allyList.Count - 1; i >= 0; i--)
            {
                if (isProtection(allyList[i]))
                {
                    result.Add(allyList[i]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// For each ally, checks each carrier's near-ally list and adds the ally on the first match, so
    /// an ally near two carriers is added once. Returns null when there are no carriers or no
    /// allies, which the caller's null checks accept. Carriers that show up here are removed by the
    /// caller.
    /// </summary>
    private List<Chessman> getNearProtectionList(GamePlayManager gm)
    {
        List<Chessman> protectionList = getProtectionList(gm);
        List<Chessman> allyList =
            gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if(protectionList!=null && protectionList.Count>0 && allyList!=null && allyList.Count>0)
        {
            List<Chessman> result = new List<Chessman>();
            List<Chessman> nearProtectionList = null;
            for (int i = allyList.Count - 1; i >= 0; i--)
            {
                for(int j = protectionList.Count-1; j >= 0; j--)
                {
                    nearProtectionList =
                        gm.bf.unitController.getNearAllies(_chessman.camp, protectionList[j].point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                    if (nearProtectionList.Contains(allyList[i]))
                    {
                        result.Add(allyList[i]);
                        break;
                    }
                }
            }
            return result;
        }
        return null;
    }

    private IEnumerator castDefenseOneTurn(GamePlayManager gm, List<Chessman>[] allyList)
    {
        yield return StartCoroutine(startCasting(gm, allyList[1]));

        // The same ConditionData object, carrying reduceAmount as a string parameter, is handed to
        // every addCondition call below.
        ConditionData defenseOneTurnData = new ConditionData();
        defenseOneTurnData.name = "DefenseOneTurn";
        defenseOneTurnData.param = new Dictionary<string, string>();
        defenseOneTurnData.param["reduceAmount"] = reduceAmount.ToString();

        if (allyList.Length>0)
        {
            for(int i = 0; i < allyList.Length; i++)
            {
                if(allyList[i]!=null && allyList[i].Count > 0)
                {
                    for(int j = 0; j < allyList[i].Count; j++)
                    {
                        // Each recipient gets a pickup effect at its cell as the condition is
                        // added.
                        var fx2 = gm.resourcePool.getNextObject("pick up diamond");
                        fx2.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(allyList[i][j].point));

                        allyList[i][j].cm.addCondition(defenseOneTurnData, _chessman);
                    }
                }
            }
        }
        
        yield return StartCoroutine(stopCasting(gm, allyList[1]));
    }

    /// <summary>
    /// Awaits the attack animation with no direction (Vector3.zero) before adding the rotating
    /// glows.
    /// </summary>
    private IEnumerator startCasting(GamePlayManager gm, List<Chessman> protectionList)
    {
        _chessman.attackingDepth();

        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(
            _chessman.attackAnimationName(Vector3.zero), false));

        List<Chessman> chessmanList = new List<Chessman>();
        chessmanList.Add(_chessman);

        if(protectionList!=null && protectionList.Count > 0)
        {
            chessmanList.AddRange(protectionList);
        }

        for(int i = 0; i < chessmanList.Count; i++)
        {
            // A new EffectRotateAround is attached on each cast. The caster's glow uses its own
            // settings and is followed by a 0.3 s pause, while the carriers' glows start together.
            EffectRotateAround rotateAroundComp = chessmanList[i].gameObject.AddComponent<EffectRotateAround>();
            if (i == 0)
            {
                rotateAroundComp.startRotateEffect("light glow pink", 3, 80, 120);
                yield return new WaitForSeconds(0.3f);
            }
            else
            {
                rotateAroundComp.startRotateEffect("light glow pink", 2, 80, -480);
            }
        }
        yield return new WaitForSeconds(0.7f);
    }

    /// <summary>
    /// Waits 0.7 s, then stops the glow on the caster and on each carrier through the
    /// EffectRotateAround that GetComponent finds. Finally it reverts the sprite over 0.2 s and
    /// resets depth through the callback.
    /// </summary>
    private IEnumerator stopCasting(GamePlayManager gm, List<Chessman> protectionList)
    {
        yield return new WaitForSeconds(0.7f);

        List<Chessman> chessmanList = new List<Chessman>();
        chessmanList.Add(_chessman);

        if (protectionList != null && protectionList.Count > 0)
        {
            chessmanList.AddRange(protectionList);
        }

        for(int i = 0; i < chessmanList.Count; i++)
        {
            chessmanList[i].GetComponent<EffectRotateAround>().stopEffect();
        }
        chessmanList.Clear();

        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
    }
}
