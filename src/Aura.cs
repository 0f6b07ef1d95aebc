/*
 * Keeps the set of chessmen an aura currently affects in step with the board. While active, it
 * listens for units entering and leaving the battlefield and for the "on unit position change"
 * notification. Any movement clears every tracked unit through reset and rescans the range with
 * checkEffectRange. Subclasses supply the effect: onFindNewUnit applies it and returns true so the
 * unit is kept in effectList, and onAffectedUnitLeave undoes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class Aura : ChessmanComponent, IAddonSender, IAura {
    public enum Range {
        Near, NearAndSelf, Map, MapExceptSelf
    }

    /// <summary>
    /// Read from the "range" param in onAdd; without that param it stays at the first member, Near.
    /// </summary>
    protected Range range;
    protected List<Chessman> effectList;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd (chessman, data, sender);

        effectList = new List<Chessman>(25);
        if (_componentData.param != null && _componentData.param.ContainsKey("range")) {
            // Enum.Parse matches member names exactly, so the param must name a Range member or
            // the call throws.
            range = (Range)Enum.Parse(typeof(Range), _componentData.param["range"]);
        }
    }
        
    public bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
        // Undoing every effect and then rescanning handles a moved holder and a moved unit the
        // same way: effects end up on whoever is in range now.
        reset ();
        checkEffectRange();
        return true;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman target = e.sender as Chessman;
        // Only a chessman standing on a point of getArea is handled. An entering unit is tracked
        // only if it is new and onFindNewUnit accepts it; a leaving one matters only if it was
        // tracked.
        if (target != null && isPointInRange(target.point)) {
            int effectIndex = effectList.IndexOf(target);
            if (e.type == ChessmanComponent.Type.DidEnterBattlefield) {
                if (effectIndex < 0 && onFindNewUnit(target)) {
                    effectList.Add(target);
                }
            } else if (e.type == ChessmanComponent.Type.LeaveBattlefield) {
                if (effectIndex >= 0) {
                    onAffectedUnitLeave(target);
                    effectList.RemoveAt(effectIndex);
                }
            }
        }
        yield return null;
    }

    protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
		gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
        NotificationCenter.DefaultCenter().onNotification(
            "on unit position change", null, this.onUnitPositionChange);

            // The scan runs after registration, so units already on the board get the effect as
            // soon as the aura activates.
            checkEffectRange();
    }

    protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
        NotificationCenter.DefaultCenter().offNotification(
            "on unit position change", this.onUnitPositionChange);

        reset();
    }

    protected virtual bool onFindNewUnit(Chessman targetChessman) {
        return false;
    }

    protected virtual void onAffectedUnitLeave(Chessman targetChessman) {

    }

    protected void reset() {
		// Calls the leave hook for each tracked unit, back to front, before the list is emptied.
		for (int i = effectList.Count - 1; i >= 0; i--) {
			onAffectedUnitLeave(effectList[i]);
        }
		effectList.Clear();
    }

    protected void checkEffectRange() {
        List<Chessman> targetList = getChessmanListInRange();
        for (int i = 0; i < targetList.Count; i++) {
            // The IndexOf check keeps an already tracked unit from being offered again, so
            // repeated scans don't stack the effect.
            if (effectList.IndexOf(targetList[i]) < 0 && onFindNewUnit(targetList[i])) {
                effectList.Add(targetList[i]);
            }
        }
    }

    protected List<Chessman> getChessmanListInRange() {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> result = null;
        if(range == Range.Map)
        {
            result = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else if(range == Range.MapExceptSelf)
        {
            result = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            result.Remove(_chessman);
        }
        else if(range == Range.Near)
        {
            result = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else if(range == Range.NearAndSelf)
        {
            result = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            // The holder joins its own neighbour list only when its capability filter level is at
            // most 1.
            if(_chessman.cm.getCapabilityFilterLevel() <= 1)
            {
                result.Add(_chessman);
            }
        }

        return result;
    }

    protected bool isPointInRange(Vector3 targetPoint) {
       List<Vector3> list = getArea();
       return list.Contains(targetPoint);
    }

    protected List<Vector3> getArea() {
        GamePlayManager gm = GamePlayManager.instance;
        if(range == Range.Map)
        {
            return gm.bf.unitController.getFullMapPoints();
        }
        
        if(range == Range.MapExceptSelf)
        {
            List<Vector3> list = gm.bf.unitController.getFullMapPoints();
            list.Remove(_chessman.point);
            return list;
        }
        
        List<Vector3> currentList = new List<Vector3>();
        if(range == Range.NearAndSelf)
        {
            currentList.Add(_chessman.point);
        }
        
        Vector3 checkedPoint;
        // Collects the 3x3 block around the holder without its centre and skips points off the
        // battlefield; row shifts x and col shifts y. For a holder at (2,3) with nothing outside,
        // that gives the eight points from (1,2) to (3,4) other than (2,3). NearAndSelf puts (2,3)
        // first.
        for(int row = -1; row <= 1; row++)
        {
            for(int col = -1; col <= 1; col++)
            {
                if(row == 0 && col == 0)
                    continue;
                
                checkedPoint = _chessman.point + new Vector3(row, col);
                if(gm.bf.isOutside(checkedPoint) == false)
                    currentList.Add(checkedPoint);
            }
        }
        
        return currentList;
    }
}
