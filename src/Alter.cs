/*
 * Replaces enemies with newly made units of the owner's camp when the owner itself enters the
 * battlefield alive. onReceiveEvent waits half a second and asks a PointMakeLine check of length 3
 * for matching points around the owner. It runs globalFlow when that returns null, and lineFlow
 * with the returned points otherwise. Both flows drop dead and elite enemies, play a blue aura on
 * the owner and build one replacement per target with createAlteredChessman. They then run
 * alterOne for each target, waiting only on the last one before posting a unit position change. If
 * no enemy qualifies, only the aura plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Alter : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Upper bound on how many enemies globalFlow replaces; lineFlow does not read it and replaces
    /// every qualifying enemy it finds.
    /// </summary>
    private int amount = 2;
    /// <summary>
    /// Chessman data id passed to ResourceLoader for every replacement unit.
    /// </summary>
    private String alterId = "51";

    public override bool canBeDispelled()
    {
        return true;
    }

    public override string getAddonIconName()
    {
        return null;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_alter_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_alter_desc").Replace("{num}", amount.ToString());
    }

    public override ChessmanComponent.Type getComponentType()
    {
        return Type.DidEnterBattlefield;
    }

    override public void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData != null && _componentData.param != null)
        {
            Dictionary<String, String> param = _componentData.param;
            if (param.ContainsKey("amount"))
            {
                // int.Parse throws on text that is not a whole number, so the amount parameter
                // must be an integer.
                this.amount = int.Parse(param["amount"]);
            }
            if (param.ContainsKey("alterId"))
            {
                this.alterId = param["alterId"];
            }
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (c == _chessman && _chessman.hp > 0)
        {
            GamePlayManager gm = GamePlayManager.instance;
            yield return new WaitForSeconds(0.5f);
            int lineLength = 3;
            Hashtable param = new Hashtable();
            param.Add("length", lineLength);
            IBattlefieldCondition lineChecker = new PointMakeLine();
            // A null result, not an empty list, is what selects the global flow.
            List<Vector3> points = lineChecker.getAllMatchPoints(gm, _chessman.point, param);
            if (points == null)
            { // global
                yield return StartCoroutine(globalFlow(gm));
            }
            else
            { // line
                yield return StartCoroutine(lineFlow(gm, points));
            }
        }
        yield return null;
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

    private IEnumerator globalFlow(GamePlayManager gm)
    {
        // The candidate pool is the opposing camp's chessman list, filtered at the
        // ImmuneLeaderSkill level.
        List<Chessman> enemies = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // Walks backward so RemoveAt does not shift entries that are still to be checked.
        for (int i = enemies.Count - 1; i >= 0; i--)
        { // remove dead chessman and elite
            if (enemies[i].hp <= 0 || enemies[i].cm.isElite())
            {
                enemies.RemoveAt(i);
            }
        }
        if (enemies.Count == 0)
        { // skill don't work
            GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
            yield return new WaitForSeconds(0.5f);
            yield break;
        }
        else
        {
            List<Chessman> targets = new List<Chessman>(amount);
            // Draws without replacement: each pick leaves the pool, so no enemy is chosen twice.
            // The loop stops early if the pool runs out; for example, amount 2 with one enemy left
            // yields one target.
            while (enemies.Count > 0 && targets.Count < amount)
            {
                int index = UnityEngine.Random.Range(0, enemies.Count);
                targets.Add(enemies[index]);
                enemies.RemoveAt(index);
            }
            // Replacements are created before any animation, and index i of this list pairs with
            // targets[i].
            List<Chessman> alteredChessmanList = createAlteredChessman(gm, targets);
            GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
            yield return new WaitForSeconds(0.7f);
            int lastIndex = targets.Count - 1;
            // Every target but the last starts its alterOne coroutine without waiting, so they
            // transform together; the final one is awaited so the flow ends with it.
            for (int i = 0; i < targets.Count - 1; i++)
            {
                Chessman c = targets[i];
                Vector3 targetPosition = gm.bf.pointToLocalPosition(c.point);
                StartCoroutine(alterOne(gm, c, c.point, targetPosition, alteredChessmanList[i]));
            }
            Chessman last = targets[lastIndex];
            Vector3 lastPosition = gm.bf.pointToLocalPosition(last.point);
            yield return StartCoroutine(alterOne(gm, last, last.point, lastPosition, alteredChessmanList[lastIndex]));
            // Posted once, after the awaited last transformation.
            gm.bf.unitController.postUnitPositionChange();
        }
    }

    private IEnumerator lineFlow(GamePlayManager gm, List<Vector3> points)
    {
        // Orders the points by distance from the owner so the replacement spreads outward from it.
        points.Sort(delegate(Vector3 x, Vector3 y)
        {
            return Vector3.Distance(_chessman.point, x).CompareTo(Vector3.Distance(_chessman.point, y));
        }
        );
        List<Chessman> enemies = new List<Chessman>();
        for (int i = 0; i < points.Count; i++)
        {
            Chessman enemy;
            // A point counts only if it holds a living, non-elite enemy found at the
            // ImmuneLeaderSkill filter level.
            if (gm.bf.unitController.tryGetChessman(points[i], out enemy, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) &&
                enemy.hp > 0 &&
                _chessman.isEnemy(enemy) &&
                !enemy.cm.isElite()
            )
            {
                enemies.Add(enemy);
            }
        }
        if (enemies.Count == 0)
        { // skill don't work
            GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
            yield return new WaitForSeconds(0.5f);
            yield break;
        }
        else
        {
            List<Chessman> alteredChessmanList = createAlteredChessman(gm, enemies);
            GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
            yield return new WaitForSeconds(0.7f);
            float delay = 0.3f;
            float totalDelay = 0.0f;
            float minDistance = 0.0f;
            WaitForSeconds waitForDelay = new WaitForSeconds(delay);
            // A 0.3-second wait comes before each enemy farther away than every earlier one, so
            // enemies at equal distance start together. For example, distances 1, 1, 2 wait before
            // the first, start the second at once and wait again before the third.
            for (int i = 0; i < enemies.Count; i++)
            {
                float d = Vector3.Distance(_chessman.point, enemies[i].point);
                if (d > minDistance)
                {
                    minDistance = d;
                    totalDelay += delay;
                    yield return waitForDelay;
                }
                // Only the last enemy's alterOne is awaited and followed by the position change
                // post; the earlier ones run alongside it.
                if (i == enemies.Count - 1)
                { // last one
                    yield return StartCoroutine(alterOne(gm, enemies[i], enemies[i].point, gm.bf.pointToLocalPosition(enemies[i].point), alteredChessmanList[i]));
                    gm.bf.unitController.postUnitPositionChange();
                }
                else
                {
                    StartCoroutine(alterOne(gm, enemies[i], enemies[i].point, gm.bf.pointToLocalPosition(enemies[i].point), alteredChessmanList[i]));
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Swaps one unit. It plays the disappear animation on the target, runs its forced leave, and
    /// places the prepared replacement at the same point in the unit folder and the unit
    /// controller. The replacement then goes through didEnterBattlefield, the chest controller hook
    /// and a pushed DidEnterBattlefield event that carries it as chessman, so listeners react to it
    /// as to any entering unit. Its appear animation plays last.
    /// </summary>
    private IEnumerator alterOne(GamePlayManager gm, Chessman c, Vector3 targetPoint, Vector3 targetPosition, Chessman alteredChessman)
    {
        c.attackingDepth();
        yield return StartCoroutine(c.playSpriteFolderAnimation("chessman disappear", false));
        yield return StartCoroutine(c.forceLeaveFlow());
        GameObject fx = gm.resourcePool.getNextObject("firework blue");
        fx.placeIn(gm.bf.effectFolder, targetPosition);
        alteredChessman.gameObject.placeIn(gm.bf.unitFolder, targetPosition);
        gm.bf.unitController.tryAddUnit(alteredChessman, targetPoint);
        alteredChessman.didEnterBattlefield();
        yield return gm.bf.chestController.onChessmanEnterBattlefield(alteredChessman);
        System.Collections.Hashtable didEnterData = gm.eventCenter.defaultData(Type.DidEnterBattlefield);
        didEnterData["chessman"] = alteredChessman;
        gm.eventCenter.pushEvent(Type.DidEnterBattlefield, alteredChessman, didEnterData);
        yield return StartCoroutine(alteredChessman.playSpriteFolderAnimation("chessman appear", true));
    }

    /// <summary>
    /// Builds one replacement per target from alterId's data in the owner's camp, parked at
    /// 10000,10000 until alterOne moves it into place, and activates each game object.
    /// </summary>
    private List<Chessman> createAlteredChessman(GamePlayManager gm, List<Chessman> targets)
    {
        ChessmanFactory factory = ChessmanFactory.instance;
        ChessmanData alterData = ResourceLoader.instance.getChessmanData(alterId);
        Vector3 outSidePosition = new Vector3(10000, 10000);
        List<Chessman> alteredChessmanList = new List<Chessman>();
        for (int i = 0; i < targets.Count; i++)
        {
            Chessman alteredChessman = factory.createChessman(
                alterData,
                gm.bf.unitFolder,
                outSidePosition,
                _chessman.camp,
                null
            );
            NGUITools.SetActiveSelf(alteredChessman.gameObject, true);
            alteredChessmanList.Add(alteredChessman);
        }
        return alteredChessmanList;
    }
}
