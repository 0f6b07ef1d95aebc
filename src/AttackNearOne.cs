/*
 * Gives a chess piece a melee attack on one enemy in the eight cells around it, and plugs into the
 * combat system through IUnitCombat. While _activate has it registered as a UnitCombat component,
 * an event whose sender is this component is handed to the piece's combatFlow. The other public
 * methods answer the area, target, counter, damage-data and animation steps of a combat.
 * continueAction lands the hit on the first chosen target. When the piece has diffusion power, it
 * also spreads damage to the pieces near that target. Subclasses change the area by overriding the
 * instance getActionArea.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackNearOne : ChessmanComponent, IUnitCombat
{
    /// <summary>
    /// Delay before the hit, in seconds. continueAction waits only the rest, attackTouchTime -
    /// attackReadyTime, which is about 0.133 s.
    /// </summary>
    protected float attackReadyTime = 0.3334f;
    protected float attackTouchTime = 0.4667f; // (14/30fps)

    /// <summary>
    /// Offsets to all eight neighbours of a cell, orthogonal and diagonal. CrossOne hides this
    /// array with its own.
    /// </summary>
    protected static Vector3[] _offsetArea = new Vector3[]{
        new Vector3(-1,-1),new Vector3(0,-1),new Vector3(1,-1),
        new Vector3(-1,0),                   new Vector3(1,0),
        new Vector3(-1,1), new Vector3(0,1), new Vector3(1,1),
    };

    public override bool canBeDispelled()
    {
        return false;
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);

        ChessmanComponentData cd = data as ChessmanComponentData;
        var param = cd.param;
        if (param != null)
        {
        }
    }

    /// <summary>
    /// Reacts only to events this component sent itself, so combat events sent by other units pass
    /// through. A piece with power 0 or below yields one frame and does not fight.
    /// </summary>
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        if (!e.sender.Equals(this))
            yield break;

        if (_chessman.power > 0)
            yield return StartCoroutine(_chessman.combatFlow(this, e.data));
        else
            yield return null;
    }

    /// <summary>
    /// Adds each offset to fromPoint and keeps, in offset order, the cells the battlefield does not
    /// report as outside. A piece whose neighbours all lie on the board gets all eight cells. Being
    /// static, it always reads this class's offsets, whatever the runtime type.
    /// </summary>
    public static List<Vector3> getActionArea(Vector3 fromPoint, int range)
    {
        GamePlayManager gm = GamePlayManager.instance;
        var result = new List<Vector3>(_offsetArea.Length);
        for (int i = 0, count = _offsetArea.Length; i < count; ++i)
        {
            var point = fromPoint + _offsetArea[i];
            if (!gm.bf.isOutside(point))
            {
                result.Add(point);
            }
        }
        return result;
    }

    /// <summary>
    /// Always 1, the one-cell reach of the neighbour offsets.
    /// </summary>
    public int getRange()
    {
        return 1;
    }

    /// <summary>
    /// Virtual entry point that the targeting and counter methods call, so overriding it changes
    /// the area for all of them.
    /// </summary>
    public virtual List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return getActionArea(fromPoint, 1);
    }

    /// <summary>
    /// Scans the action area around the piece's current point. It keeps each occupying piece the
    /// controller returns at the ImmuneLeaderSkill filter level whose camp is an enemy. Empty cells
    /// and allies are skipped, so the list may be empty.
    /// </summary>
    public List<Chessman> getTargetList(Hashtable combatData)
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<Vector3> actionArea = getActionArea(_chessman.point);
        var result = new List<Chessman>(actionArea.Count);
        Chessman chessman;
        for (int i = 0, count = actionArea.Count; i < count; ++i)
        {
            if (gm.bf.unitController.tryGetChessman(actionArea[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) &&
                _chessman.cm.isEnemy(chessman.camp))
                result.Add(chessman);
        }
        return result;
    }

    /// <summary>
    /// Picks one target uniformly, since integer Random.Range excludes its upper bound and the
    /// index falls in 0..Count-1. Expects a non-empty list. Returns null instead of a list when the
    /// picked entry is null.
    /// </summary>
    public List<Chessman> getCombatTargetList(List<Chessman> targetList)
    {
        int selectedIndex = UnityEngine.Random.Range(0, targetList.Count);
        Chessman combatTarget = targetList[selectedIndex];
        if (combatTarget == null)
            return null;

        List<Chessman> result = new List<Chessman>(1);
        result.Add(combatTarget);
        return result;
    }

    /// <summary>
    /// Counters only an enemy standing inside this piece's own action area and otherwise returns
    /// null, meaning no counter. With CrossOne, a diagonal attacker is not countered.
    /// </summary>
    public List<Chessman> getCounterTargetList(Chessman attacker)
    {
        if (_chessman.cm.isEnemy(attacker.camp) &&
            getActionArea(_chessman.point).Contains(attacker.point))
        {
            List<Chessman> result = new List<Chessman>();
            result.Add(attacker);
            return result;
        }
        return null;
    }

    public bool isCounterCombat()
    {
        return true; // Can counter back
    }

    public bool isAttackCombat()
    {
        return true; // Can take the attacking initiative
    }

    public float willActionDelay()
    {
        return attackReadyTime;
    }

    /// <summary>
    /// Builds one default damage entry per target and overwrites its power with the attacker's
    /// current power. The entries stay index-aligned with combatTargetList.
    /// </summary>
    public List<Hashtable> getDamageData(List<Chessman> combatTargetList)
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<Hashtable> result = new List<Hashtable>(combatTargetList.Count);
        for (int i = 0, count = combatTargetList.Count; i < count; ++i)
        {
            Hashtable hashTable = gm.eventCenter.getDefaultDamageData(_chessman, this, combatTargetList[i]);
            hashTable["power"] = _chessman.power;
            result.Add(hashTable);
        }
        return result;
    }

    public IEnumerator continueAction(List<Chessman> combatTargetList, List<Hashtable> attackData)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // Waits the gap between ready and touch times: 0.4667 - 0.3334 = 0.1333 s.
        yield return new WaitForSeconds(attackTouchTime - attackReadyTime);

        // Only the first target and attackData[0] are used below, so a null or empty target list
        // logs an error and ends the action.
        if (combatTargetList == null || combatTargetList.Count == 0)
        {
            Debug.LogError("[AttackNearOne][continueAction] No combat target");
            yield break;
        }

        // A positive diffusion power switches to the spreading hit. Zero or below takes the
        // single-hit branch.
        float diffusionPower = _chessman.cm.getDiffusionPower();
        if (diffusionPower > 0)
        {
            List<Chessman> nearChesspieces = gm.bf.unitController.getNearChessman(combatTargetList[0].point,
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

            var fx = gm.resourcePool.getNextObject("charge end");
            fx.placeIn(gm.bf.effectFolder,
                       gm.bf.pointToLocalPosition(combatTargetList[0].point));

            // With no pieces around the target, the primary hit is awaited like a normal attack.
            if (nearChesspieces == null || nearChesspieces.Count == 0)
            {
                yield return StartCoroutine(combatTargetList[0].takeDamage(_chessman, attackData[0]));
            }
            else
            {
                // Primary damage starts without waiting, so the spread plays while it runs.
                StartCoroutine(combatTargetList[0].takeDamage(_chessman, attackData[0]));

                List<Hashtable> diffusionDamageData = new List<Hashtable>(nearChesspieces.Count);
                // The first IDiffusion condition is named as the damage source for the spread.
                // This branch relies on one being present whenever diffusion power is positive.
                IDiffusion diffusion = (_chessman.cm.getConditions<IDiffusion>())[0];
                for(int i = 0; i < nearChesspieces.Count; i++)
                {
                    var data = gm.eventCenter.getDefaultDamageData(_chessman, diffusion as IAddon, nearChesspieces[i]);
                    // updateDiffusionPower gives each neighbour its own power. A negative result
                    // marks a piece that takes no damage.
                    data["power"] = _chessman.cm.updateDiffusionPower(nearChesspieces[i], diffusionPower);
                    diffusionDamageData.Add(data);
                }
                
                // Short gap between the primary hit and the spread.
                yield return new WaitForSeconds(0.2f);

                // All neighbours but the last are hit in parallel, with the primary target as the
                // damage dealer. The last one is handled below, so the coroutine has a single hit
                // to wait on.
                for(int i = 0; i < nearChesspieces.Count-1; i++)
                {
                    // not receive damage
                    if ((float)(diffusionDamageData[i]["power"]) < 0)
                        continue;

                    StartCoroutine(nearChesspieces[i].takeDamage(combatTargetList[0], diffusionDamageData[i]));
                }

                int lastIndex = nearChesspieces.Count - 1;

                // If the last neighbour is skipped, a fixed 0.5 s wait replaces its hit.
                if((float)(diffusionDamageData[lastIndex]["power"]) < 0)
                {
                    // not receive damage
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    yield return StartCoroutine(nearChesspieces[lastIndex].takeDamage(combatTargetList[0], diffusionDamageData[lastIndex]));
                }
            }
        }
        else
        {
            // Without diffusion, a plain hit effect plays on the target and its damage is awaited.
            var fx = gm.resourcePool.getNextObject("hit");
            fx.placeIn(gm.bf.effectFolder,
                       gm.bf.pointToLocalPosition(combatTargetList[0].point));

            yield return StartCoroutine(combatTargetList[0].takeDamage(_chessman, attackData[0]));
        }
    }

    /// <summary>
    /// Raises the piece's draw depth for the attack and picks the animation from the direction to
    /// the first target. For example, a target one cell to the right gives (1,0,0).
    /// </summary>
    public void startActionAnimation(List<Chessman> combatTargetList)
    {
        _chessman.attackingDepth();
        Vector3 attackDirection = combatTargetList[0].point - _chessman.point;
        _chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(attackDirection), null, true);
    }

    public void pauseActionAnimation()
    {
        _chessman.pauseSpriteFolderAnimation();
    }

    public void resumeActionAnimation()
    {
        _chessman.resumeSpriteFolderAnimation();
    }

    /// <summary>
    /// Ends the attack animation by reverting the sprite folder instead of only pausing it.
    /// </summary>
    public void stopActionAnimation()
    {
        _chessman.revertSpriteFolder();
    }

    /// <summary>
    /// Registering under UnitCombat is what lets the event center route combat events here.
    /// _deactivate removes the same registration.
    /// </summary>
    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
    }
}
