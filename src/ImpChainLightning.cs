/*
 * Strikes an enemy with lightning that then bounces between nearby enemies, dealing damage scaled
 * by power at each hit. init reads the SP cost, power and the hit count bounce. canDoAction and
 * getValidPoints look at chessmen of the camp opposing the caster. getActionArea previews every
 * enemy that getAllTargets reaches through chains of neighbours. performAnimation, run by
 * onConfirmPoint, walks a random chain of at most bounce hits. Both use getNearTargetsByPoint,
 * which drops chessmen with no hp left. The shared wait paces the explosion effect and the final
 * pause.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpChainLightning : ComponentImplement
{
    /// <summary>
    /// This is converted to seconds for wait: 300 / 1000 gives 0.3.
    /// </summary>
    private const int BOUNCE_INTERVAL_MILLISECOND = 300;


    private int costSP = -1;
    private float power = 1f;
    /// <summary>
    /// This counts hits including the first one, so the description shows bounce - 1 as the number
    /// of jumps; with the default of 4 that is 3.
    /// </summary>
    private int bounce = 4;
    private WaitForSeconds wait = new WaitForSeconds((float)BOUNCE_INTERVAL_MILLISECOND / 1000f);


    public ImpChainLightning()
    {
    }

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
            if (param.ContainsKey("power"))
            {
                power = float.Parse(param["power"]);
            }
            if (param.ContainsKey("bounce"))
            {
                bounce = int.Parse(param["bounce"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_chain_lightning_title");
    }

    public override string getBattleDescription()
    {
        string desc = DCLocalization.instance.Get("battleinfo_chain_lightning_desc");
        return desc.Replace("{power}", power.ToString()).Replace("{num-1}", (bounce - 1).ToString());
    }

    public override string getIconSpriteName()
    {
        return "action chain lightning";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // againstCamp on the caster's player gives the camp whose chessmen can be targeted.
        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
        return gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.Regular).Count > 0;
    }

    public override List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
        List<Chessman> enemyList = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.Regular);

        // A null list is passed on as null rather than as an empty point list.
        if (enemyList == null)
        {
            return null;
        }

        List<Vector3> result = new List<Vector3>(enemyList.Count);
        for (int i = 0; i < enemyList.Count; i++)
        {
            result.Add(enemyList[i].point);
        }
        return result;
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        GamePlayManager gm = GamePlayManager.instance;
        return getAllTargets(gm, fromPoint);
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int sp = getActionSP();

        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
        {
            _chessman.sp -= sp;
        }

        yield return gm.StartCoroutine(performAnimation(gm, placeOn));
    }


    /// <summary>
    /// Depth-first flood fill. Starting from the chessman at fromPoint, it pops a point, records
    /// it, and pushes each near enemy point that is not yet recorded or queued. The result is every
    /// enemy linked to the start through neighbour steps, whatever the bounce limit. It returns
    /// null when fromPoint is empty.
    /// </summary>
    private List<Vector3> getAllTargets(GamePlayManager gm, Vector3 fromPoint)
    {
        Chessman fromChessman = null;
        if (!gm.bf.unitController.tryGetChessman(fromPoint, out fromChessman, UnitController.CapabilityFilterLevel.Regular))
        {
            return null;
        }

        List<Vector3> resultPoints = new List<Vector3>();
        Stack<Vector3> stackPoints = new Stack<Vector3>();
        stackPoints.Push(fromChessman.point);
        while (stackPoints.Count > 0)
        {
            Vector3 curPoint = stackPoints.Pop();
            resultPoints.Add(curPoint);
            List<Chessman> nearTargets = getNearTargetsByPoint(gm, curPoint);
            for (int i = 0; i < nearTargets.Count; i++)
            {
                // Checking both the result and the stack keeps any point from being visited twice,
                // which is also what makes the loop end.
                if (!resultPoints.Contains(nearTargets[i].point) && !stackPoints.Contains(nearTargets[i].point))
                {
                    stackPoints.Push(nearTargets[i].point);
                }
            }
            nearTargets.Clear();
        }
        stackPoints.Clear();

        return resultPoints;
    }

    private List<Chessman> getNearTargetsByPoint(GamePlayManager gm, Vector3 fromPoint)
    {
        // ImmuneLeaderSkill is used here rather than Regular, so this filter level decides which
        // enemies a bounce can reach.
        List<Chessman> result = gm.bf.unitController.getNearEnemies(_chessman.camp, fromPoint, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // NOTE: 摧毀雙子卡雖然會死，但有一瞬間要在盤面上，所以這邊改成自行處理死亡Chessman，讓連鎖打到一半就打死不蹦出選項給死亡Chessman。
        for (int i = result.Count - 1; i >= 0; i--)
        {
            if (result[i].hp <= 0f)
            {
                result.RemoveAt(i);
            }
        }
        return result;
    }

    private System.Collections.IEnumerator performAnimation(GamePlayManager gm, Vector3 fromPoint)
    {
        float speed = 960f;
        Chessman fromChessman = _chessman;
        Chessman targetChessman = gm.bf.unitController.getChessman(fromPoint);
        Vector3 fromPosition = gm.bf.getLocalPositionByChessman(_chessman);

        GameObject lightning = gm.resourcePool.getNextObject("pl eletric 02");
        lightning.placeIn(gm.bf.effectFolder, fromPosition);

        gm.StartCoroutine(placeExplosionEffect(gm, fromPosition));

        int bounceTimes = 0;

        while (true)
        {
            Vector3 toPosition = gm.bf.pointToLocalPosition(targetChessman.point, 0f);
            float distance = Vector3.Distance(fromPosition, toPosition);
            // The first flight uses speed 960 and every later one uses 480; a distance of 480
            // takes 0.5 seconds on the first flight and 1 second after that.
            float duration = distance / speed;
            speed = 480f;

            DCTweenPosition.Begin(lightning, duration, toPosition);

            yield return new WaitForSeconds(duration);

            // Take Damage
            System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targetChessman);
            damageData["power"] = power;
            // takeDamage is started without being awaited, so the next target may be chosen while
            // this damage is still resolving.
            gm.StartCoroutine(targetChessman.takeDamage(fromChessman, damageData));

            bounceTimes++;
            // The chain ends after bounce hits; a bounce of 1 or less stops after the first hit.
            if (bounceTimes >= bounce)
            {
                break;
            }

            // 1. 找附近敵人
            List<Chessman> targets = getNearTargetsByPoint(gm, targetChessman.point);
            if (targets.Count == 0)
            {
                // 2-1. 如果pos附近沒人打了，就直接跳出迴圈結束連鎖
                break;
            }
            else
            {
                // 2-2. 如果有人的話，就往下一個敵人彈跳
                fromChessman = targetChessman;
                fromPosition = gm.bf.pointToLocalPosition(fromChessman.point, 0f);
                // The next target is picked at random among the neighbours of the chessman just
                // hit; nothing here excludes chessmen already struck.
                targetChessman = targets[Random.Range(0, targets.Count)];
            }
        }

        // Pauses 0.3 seconds before stopping the particles, then waits for the event center's
        // startEvent to finish.
        yield return wait;
        lightning.GetComponent<ParticleSystem>().Stop();
        yield return gm.StartCoroutine(gm.eventCenter.startEvent());
    }

    /// <summary>
    /// performAnimation starts this without waiting on it; it places the explosion at the caster's
    /// position 0.3 seconds after the bolt sets off.
    /// </summary>
    private System.Collections.IEnumerator placeExplosionEffect(GamePlayManager gm, Vector3 position)
    {
        yield return wait;

        GameObject hitEffect = gm.resourcePool.getNextObject("pl eletric explosion 02");
        hitEffect.placeIn(gm.bf.effectFolder, position);
    }
}
