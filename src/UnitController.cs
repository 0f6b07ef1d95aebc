using Nomads;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// unit 을 관리하는 Controller
/// </summary>
public class UnitController : DCBase
{
    /// <summary>
    /// A unit passes when (int)filterLevel &gt;= its cm.getCapabilityFilterLevel(), so the values
    /// must stay in ascending order.
    /// </summary>
    public enum CapabilityFilterLevel
    {
        /// <summary>
        /// 아무 필터도 걸리지 않은 상태
        /// </summary>
        Regular,

        /// <summary>
        /// 리더 유닛의 스킬에 대한 영향을 받지 않는 상태
        /// </summary>
        ImmuneLeaderSkill,

        /// <summary>
        /// 모든 필터가 걸린 상태
        /// </summary>
        All,
    }

    private Battlefield bf = null;

    /// <summary>
    /// unit Dictionary (<point, chessman>)
    /// </summary>
    private Dictionary<Vector3, Chessman> _unitDictionary = null;

    /// <summary>
    /// Keeps the caller's list by reference until revertTemporarilyRemovedUnits.
    /// </summary>
    private List<Chessman> _tempList;

    /// <summary>
    /// 현재 사용할 수 있는 merge 번호
    /// 한 unit 이 merge 를 할 경우 n 번호가 +1 증가한다.
    /// </summary>
    private int _currentOrderNum = 0;

    #region monobehaiviour
    private void OnEnable()
    {
        bf = GetComponent<Battlefield>();
        // Recreated on every enable, so re-enabling the component starts from an empty map.
        _unitDictionary = new Dictionary<Vector3, Chessman>(bf.rowNum * bf.columnNum);
    }
    #endregion

    #region function

    /// <summary>
    /// orderNumber를 기준으로 refreah 한다.
    /// 삭제된 chessman 은 리스트에서 찾아 삭제해 준다.
    /// </summary>
    public List<Chessman> sortByOrder()
    {
        // Renumbers order to 0..n-1 following orderNumber; orderNumbers 3, 7, 5 give orders 0, 2,
        // 1.
        var refreshedChessmans = new List<Chessman>(_unitDictionary.Values);

        // null 객체 체크...
        for (int i = refreshedChessmans.Count - 1; i >= 0; i--)
        {
            // Unity's == null also matches a destroyed Chessman. The loop runs backward so
            // RemoveAt skips nothing.
            if (refreshedChessmans[i] == null)
            {
                Vector3 removeItem = refreshedChessmans[i].point;

                //Chessman 이 사라졌을 경우 _unitDictionary에서 해당 item 을 삭제해 준다.
                if (_unitDictionary.ContainsKey(removeItem))
                {
                    _unitDictionary.Remove(removeItem);
                }

                refreshedChessmans.RemoveAt(i);
            }
        }

        refreshedChessmans.Sort((x, y) => { return x.orderNumber.CompareTo(y.orderNumber); });

        for (int i = 0, c = refreshedChessmans.Count; i < c; ++i)
        {
            refreshedChessmans[i].order = i;
        }

        return refreshedChessmans;
    }

    /// <summary>
    /// <para>지정된 Chessman 을 targetPoint 로 이동시킵니다.</para>
    /// <para>targetPoint 에 chessman 이 있을 경우는 서로 위치를 바꿔 준다.</para>
    /// </summary>
    public void moveChessman(Chessman chessman, Vector3 targetPoint)
    {
        if (chessman.point == targetPoint)
        {
            return;
        }

        // Read before chessman.point is overwritten. This assumes chessman is stored under its own
        // point.
        Vector3 gettingPoint = chessman.point;
        // 입력받은 점에 유닛(targetChessman)이 있으면 ...
        if (_unitDictionary.ContainsKey(targetPoint) && _unitDictionary[targetPoint] != null)
        {
            Chessman targetChessman = _unitDictionary[targetPoint];
            _unitDictionary[targetPoint] = chessman;
            chessman.point = targetPoint;

            _unitDictionary[gettingPoint] = targetChessman;
            targetChessman.point = gettingPoint;
		}
		else
        {
			_unitDictionary[targetPoint] = chessman;
			chessman.point = targetPoint;
			_unitDictionary.Remove(gettingPoint);
		}
    }

    /// <summary>
    /// center 에 unit position 이 바뀌었을 때 post 를 날림
    /// </summary>
    public void postUnitPositionChange()
    {
        NotificationCenter.DefaultCenter().postNotification("on unit position change", null, null);
    }


    /// <summary>
    /// <para>
    /// <para>chessman 을 맵에 더한다.</para>
    /// <para>해당 위치가 빈 위치 일 경우는 그대로 배치하고, chessman 이 있을 경우는 false 를 리턴한다.</para>
    /// </para>
    /// </summary>
    public bool tryAddUnit(Chessman chessman, Vector3 point)
    {
        // Only a non-null unit blocks the add; a key holding null is overwritten.
        if (_unitDictionary.ContainsKey(point) && _unitDictionary[point] != null)
        {
            UnityEngine.Debug.LogError("[UnitController][tryAddUnit] Add chessman on a duplicated point, " + point);
            return false;
        }

        _unitDictionary[point] = chessman;
		chessman.point = point;

		// 모든 유닛의 초기값은 Enter
		chessman.inBattle = true;

		//Add 되면 Orderling Number을 다시 리페어 시킨다.
		chessman.orderNumber = _currentOrderNum;
		// Each add takes the next order number and renumbers everyone, so the newest unit sorts
		// last.
		_currentOrderNum++;

		sortByOrder();

        return true;
    }

    /// <summary>
    /// Chessman 이 있으면 가져오고 true 를 리턴한다.
    /// </summary>
    /// <returns>없으면 false 리턴</returns>
    public bool tryGetChessman(Vector3 point, out Chessman chessman)
    {
        // Defaults to All, the widest filter.
        return tryGetChessman(point, out chessman, CapabilityFilterLevel.All);
    }

    /// <summary>
    /// Chessman 이 있으면 가져오고 true를 리턴한다.
    /// </summary>
    /// <returns>없으면 false 리턴</returns>
    public bool tryGetChessman(Vector3 point, out Chessman chessman, CapabilityFilterLevel filterLevel)
    {
        if (_unitDictionary.ContainsKey(point) && _unitDictionary[point] != null)
        {
            chessman = _unitDictionary[point];
            // A filtered-out unit returns false but is still written to chessman, so check the
            // return value rather than null.
            if ((int)filterLevel < chessman.cm.getCapabilityFilterLevel())
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            chessman = null;
            return false;
        }
    }

    public Chessman getChessman(Vector3 point)
    {
        return getChessman(point, CapabilityFilterLevel.All);
    }

    public Chessman getChessman(Vector3 point, CapabilityFilterLevel filterLevel)
    {
        if (_unitDictionary.ContainsKey(point))
        {
            if ((int)filterLevel < _unitDictionary[point].cm.getCapabilityFilterLevel())
            {
                return null;
            }
            return _unitDictionary[point];
        }
        return null;
    }

    public void removeUnit(Vector3 point)
    {
        // The indexer throws KeyNotFoundException when point is not in the map.
        Chessman chessman = _unitDictionary[point];
        _unitDictionary.Remove(point);

        if (chessman != null)
        {
            chessman.setUIHandler(null);
        }
    }

    public void removeUnitsTemporarily(List<Chessman> units)
    {
        _tempList = units;

        for (int i = 0, c = _tempList.Count; i < c; ++i)
        {
            // Each unit is removed by its point at this moment.
            _unitDictionary.Remove(_tempList[i].point);
        }
    }

    public void revertTemporarilyRemovedUnits()
    {
        for (int i = 0, c = _tempList.Count; i < c; ++i)
        {
            // Units return to their point at revert time and overwrite any unit stored there. Only
            // one revert per removal works, since _tempList is null afterwards.
            _unitDictionary[_tempList[i].point] = _tempList[i];
        }
        _tempList = null;
    }

    /// <summary>
    /// 등록된 모든 Chessman 을 리턴합니다.
    /// </summary>
    public List<Chessman> getChessmanList(CapabilityFilterLevel filterLevel = CapabilityFilterLevel.All)
    {
        List<Chessman> result = new List<Chessman>(_unitDictionary.Values);

        // All skips the level checks and returns every stored value.
        if (filterLevel == CapabilityFilterLevel.All)
        {
            return result;
        }

        int filterValue = (int)filterLevel;
        //for 문 역순으로 돌리면서 remove
        for (int i = result.Count - 1; i >= 0; --i)
        {
            if (filterValue < result[i].cm.getCapabilityFilterLevel())
            {
                result.RemoveAt(i);
            }
        }

        return result;
    }

    public List<Chessman> getChessmanList(DCPlayer.Camp camp, CapabilityFilterLevel filterLevel = CapabilityFilterLevel.All)
    {
        List<Chessman> result = getChessmanList(filterLevel);

        if (result != null)
        {
            for (int i = result.Count - 1; i >= 0; --i)
            {
                if (!result[i].camp.Equals(camp))
                {
                    result.RemoveAt(i);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 하나의 unit 을 기준으로 그 주변 8개의 unit을 리턴한다.
    /// </summary>
    /// <param name="point">대상이 될 unit point</param>
    public List<Chessman> getNearChessman(Vector3 point, CapabilityFilterLevel filterLevel)
    {
        // The eight neighbour offsets. The centre is excluded and off-board points simply miss the
        // map. Keys match exactly, and integer coordinates add exactly in float.
        Vector3[] points = {new Vector3(-1, -1), new Vector3(0, -1), new Vector3(1, -1),
                            new Vector3(-1,  0),                     new Vector3(1,  0),
                            new Vector3(-1,  1), new Vector3(0,  1), new Vector3(1,  1)};
        List<Chessman> list = new List<Chessman>(8);

        Vector3 p;
        int filterValue = (int)filterLevel;
        for (int i = 0; i < points.Length; ++i)
        {
            p = point + points[i];
            if (_unitDictionary.ContainsKey(p) && _unitDictionary[p] != null && filterValue >= _unitDictionary[p].cm.getCapabilityFilterLevel())
            {
                list.Add(_unitDictionary[p]);
            }
        }

        return list;
    }

    /// <summary>
    /// 하나의 unit 을 기준으로 그 주변 8개의 Ally unit을 리턴한다.
    /// </summary>
    /// <param name="point">대상이 될 unit point</param>
    public List<Chessman> getNearAllies(DCPlayer.Camp camp, Vector3 point, CapabilityFilterLevel filterLevel)
    {
        Vector3[] points = {new Vector3(-1, -1), new Vector3(0, -1), new Vector3(1, -1),
                            new Vector3(-1,  0),                     new Vector3(1,  0),
                            new Vector3(-1,  1), new Vector3(0,  1), new Vector3(1,  1)};
        List<Chessman> list = new List<Chessman>(8); // 최대 여덟개 이므로 초기값을 여덟개로.

        Vector3 p;
        int filterValue = (int)filterLevel;
        for (int i = 0; i < points.Length; ++i)
        {
            p = point + points[i];
            if (_unitDictionary.ContainsKey(p) && _unitDictionary[p] != null && _unitDictionary[p].camp == camp && filterValue >= _unitDictionary[p].cm.getCapabilityFilterLevel())
            {
                list.Add(_unitDictionary[p]);
            }
        }

        return list;
    }

    /// <summary>
    /// 대상 위치 기준 8방향 / 대상 진영이 다른 객체들을 리스트로 돌려줍니다
    /// </summary>
    /// <param name="camp">대상 진영</param>
    /// <param name="point">대상이 될 unit point</param>
    public List<Chessman> getNearEnemies(DCPlayer.Camp camp, Vector3 point, CapabilityFilterLevel filterLevel)
    {
        Vector3[] points = {new Vector3(-1, -1), new Vector3(0, -1), new Vector3(1, -1),
                            new Vector3(-1,  0),                     new Vector3(1,  0),
                            new Vector3(-1,  1), new Vector3(0,  1), new Vector3(1,  1)};
        List<Chessman> list = new List<Chessman>(8); // 최대 여덟개 이므로 초기값을 여덟개로.

        Vector3 p;
        int filterValue = (int)filterLevel;
        for (int i = 0; i < points.Length; ++i)
        {
            p = point + points[i];
            if (_unitDictionary.ContainsKey(p) && _unitDictionary[p] != null && _unitDictionary[p].camp != camp && filterValue >= _unitDictionary[p].cm.getCapabilityFilterLevel())
            {
                list.Add(_unitDictionary[p]);
            }
        }

        return list;
    }

    /// <summary>
    /// unit that is not null 을 가지고 있는 point 리스트를 리턴
    /// </summary>
    public List<Vector3> getNonEmptyPoints(CapabilityFilterLevel filterLevel = CapabilityFilterLevel.All)
    {
        List<Vector3> ptList = new List<Vector3>(_unitDictionary.Count);

        int filterValue = (int)filterLevel;
        foreach (KeyValuePair<Vector3, Chessman> elem in _unitDictionary)
        {
            if (filterValue >= elem.Value.cm.getCapabilityFilterLevel())
            {
                // Adds the unit's own point, which equals its key while placement goes through
                // this class.
                ptList.Add(elem.Value.point);
            }
        }
        return ptList;
    }

    /// <summary>
    /// unit that is null 을 가지고 있는 point 리스트를 리턴
    /// </summary>
    public List<Vector3> getEmptyPoints()
    {
        List<Vector3> ptList = new List<Vector3>(bf.rowNum * bf.columnNum);

        Vector3 pt;
        for (int row = 0; row < bf.rowNum; ++row)
        {
            for (int col = 0; col < bf.columnNum; ++col)
            {
                // x is the column and y is the row. A 5x5 board with 3 units gives 22 points.
                pt = new Vector3(col, row);
                if (!_unitDictionary.ContainsKey(pt) || _unitDictionary[pt] == null)
                {
                    ptList.Add(pt);
                }
            }
        }

        return ptList;
    }

    /// <summary>
    /// 맵 전체 포인트 list return.
    /// </summary>
    public List<Vector3> getFullMapPoints()
    {
        // Always 5 x 5 = 25 points, regardless of bf.rowNum and bf.columnNum.
        List<Vector3> ptList = new List<Vector3>(5 * 5);

        Vector3 pt;
        for (int row = 0; row < 5; ++row)
        {
            for (int col = 0; col < 5; ++col)
            {
                pt = new Vector3(col, row);
                ptList.Add(pt);
            }
        }

        return ptList;
    }

    /// <summary>
    /// List graveyard chessman
    /// </summary>
    public List<Chessman> getChessmanInGraveyard(DCPlayer.Camp camp)
    {
        GameObject graveyardStack = null;
        if (camp == DCPlayer.Camp.Dungeon)
        {
            graveyardStack = GamePlayManager.instance.dungeonGraveyardStack;
        }
        else
        {
            graveyardStack = GamePlayManager.instance.heroGraveyardStack;
        }

        // Returns null rather than an empty list when the stack has no children;
        // getNumberInGraveyard maps that to 0.
        if (graveyardStack.transform.childCount > 0)
        {
            List<Chessman> chessmen = new List<Chessman>();
            // true includes inactive children.
            graveyardStack.GetComponentsInChildren<Chessman>(true, chessmen);

            return chessmen;
        }

        return null;
    }

    public int getNumberInGraveyard(DCPlayer.Camp camp)
    {
        List<Chessman> chessmen = getChessmanInGraveyard(camp);
        if (chessmen == null)
        {
            return 0;
        }
        return chessmen.Count;
    }
    #endregion
}
