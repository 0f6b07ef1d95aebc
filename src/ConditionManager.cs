/*
 * Keeps one chessman's conditions in lists keyed by category and answers battle queries from them.
 * addCondition builds a condition object from the data's name, appends it to its category, and
 * sorts and merges that list by weight. It then hands the condition its data and, during battle,
 * activates it. Each removal path deactivates and destroys the condition and merges the list
 * again. Queries read the last (heaviest) entry, the first (lightest) entry, or go through every
 * entry in ascending weight; init must run first because it creates the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ConditionManager : DCScriptBase {

	/// <summary>
	/// A bucket is created when the first condition of its category arrives and is kept when
	/// emptied, so a key can map to an empty list. After each add or removal the list is in
	/// ascending weight order.
	/// </summary>
	private Dictionary<Condition.Category, List<Condition>> _dictionary;

	private Chessman _chessman = null;

	public ConditionManager() {
	}

	/// <summary>
	/// The comparison is exact and case-sensitive: only these four names count, and any other
	/// string gives false.
	/// </summary>
	public static bool isSummonCondition(string conditionName) {
		if (conditionName == "SacrificeAndMoveToBattlefield" ||
			conditionName == "Contend" ||
			conditionName == "Accumulate" ||
			conditionName == "Pioneer") {
				return true;	
		} else {
			return false;	
		}
	}

	public void init(Chessman chessman) {
		_chessman = chessman;

		// Sizing by the enum's name count lets every category get a bucket without the dictionary
		// growing.
		int categoryNum = System.Enum.GetNames(typeof(Condition.Category)).Length;
		_dictionary = new Dictionary<Condition.Category, List<Condition>>(categoryNum);
	}

	public void activateConditions() {
		List<Condition> list;
		foreach (KeyValuePair<Condition.Category, List<Condition>> kv in _dictionary) {
			list = kv.Value;
			for (int i = 0; i < list.Count; ++i) {
                list[i].activateCondition();
			}
		}
	}

	public void deactivateCondition() {
		List<Condition> list;
		foreach (KeyValuePair<Condition.Category, List<Condition>> kv in _dictionary) {
			list = kv.Value;
			for (int i = 0; i < list.Count; ++i) {
				list[i].deactiveCondition();
			}
		}
	}

	#region add / remove conditions

	public Condition findCondition(ConditionData data) {
		// A throwaway instance is built only to learn which category to search. Entries are
		// matched on their ConditionData name, and the first match is returned, or null when none
		// matches.
		Condition tempNewCondition = ScriptableObject.CreateInstance(data.name) as Condition;
		Condition.Category category = tempNewCondition.getCategory();
		if (_dictionary.ContainsKey(category) &&
		    _dictionary[category] != null && _dictionary[category].Count > 0) {
			for (int i = 0; i < _dictionary[category].Count; i++) {
				if (_dictionary[category][i].getConditionData().name == data.name) {
					return _dictionary[category][i];
				}
			}
		}
		return null;
	}

	public Condition addCondition(ConditionData data, IAddonSender sender = null) {
		// The data name must name a Condition subclass; otherwise the cast gives null, an error is
		// logged and nothing is stored.
		Condition newCondition = ScriptableObject.CreateInstance(data.name) as Condition;
		if (newCondition == null) {
			Debug.LogError("[ConditionManager][addCondition] Cannot add condition with name: " + data.name);
			return null;
		}


		Condition.Category category = newCondition.getCategory();
		// The condition is stored, sorted and merged before onAdd gives it its data, so getWeight
		// and mergeSameWeight cannot rely on anything set in onAdd.
		dictionarySafeAdd(_dictionary, category, newCondition);
		mergeConditions(category);
				
		if (newCondition != null) {
			newCondition.onAdd(_chessman, data, sender);
			
            // Outside battle the new condition stays inactive until activateConditions runs.
            if (_chessman.inBattle) {
                newCondition.activateCondition();
                _chessman.updateAddonIcon();
            }
		} else {
			Debug.LogWarning("Destroy duplicated condition");
		}

		return newCondition;
	}


	public bool removeCondition(Condition condition) {
		if (condition == null) return false;

		return removeCondition (condition.getCategory(), condition, false);
	}

	public bool removeCondition(Condition condition, bool force) {
		if (condition == null) return false;

		return removeCondition (condition.getCategory(), condition, force);
	}

	public bool removeCondition(Condition.Category category, Condition condition) {
		if (condition == null) return false;

		return removeCondition (category, condition, false);
	}

	public bool removeCondition(Condition.Category category, Condition condition, bool force) {
		if (condition == null) 				return false;
		// These checks return false without side effects when the bucket is missing, the condition
		// is not in it, or it refuses dispel without force, as Elite does.
		if (!_dictionary.ContainsKey(category))	return false;

		//remove condition
		int index = _dictionary[category].IndexOf(condition);
		if (index < 0)		return false;
		if (!force && !condition.canBeDispelled())	return false;
		
		// Deactivation comes before removal and Object.Destroy, and the list is re-merged
		// afterwards so its weight order and runs hold.
		condition.deactiveCondition();
		_dictionary[category].RemoveAt(index);
		Object.Destroy(condition); //release condition resouce
		mergeConditions(category);


        if (_chessman.inBattle)
            _chessman.updateAddonIcon();

		return true;
	}

	public int removeConditions(Condition.Category category) {	
		return removeConditions(category , false);
	}


	/// <summary>
	/// Returns -1 when the bucket is missing or empty, and otherwise the number removed. That
	/// number is 0 if every entry refuses dispel and force is false.
	/// </summary>
	public int removeConditions(Condition.Category category , bool force) {
		if (!_dictionary.ContainsKey(category))	return -1;
		if (_dictionary[category].Count <= 0)	return -1;

		int removeCount = 0;

		List<Condition> list = _dictionary[category];
		for (int i = list.Count - 1; i >= 0; i--) {	//remove from last to align index
			if (force || list[i].canBeDispelled()) {
				list[i].deactiveCondition();
                Object.Destroy(list[i]); //release condition resouce
                _dictionary[category].RemoveAt(i);
				++removeCount;
			}
		}
		mergeConditions(category);

        if (_chessman.inBattle)
            _chessman.updateAddonIcon();

		return removeCount;
	}
	
	public void clearConditions() {
		clearConditions(false);
	}
	
	public void clearConditions(bool force) {
		// The forced path deactivates and destroys everything and empties each list without
		// merging or refreshing icons per item. The normal path goes through removeCondition, so
		// undispellable conditions such as Elite remain.
		if (force) {
			foreach (KeyValuePair<Condition.Category, List<Condition>> kv in _dictionary) {
				for (int i = 0; i < kv.Value.Count; i++) {
					kv.Value[i].deactiveCondition();
                    Object.Destroy(kv.Value[i]); //release condition resouce
                }
				kv.Value.Clear();
			}
		}
		else {
			foreach (KeyValuePair<Condition.Category, List<Condition>> kv in _dictionary) {
                for (int i = kv.Value.Count - 1; i >= 0 ; --i) { //remove from last to align index
					removeCondition(kv.Value[i], false);
                }
			}
		}

		if (GamePlayManager.instance != null) {
			GamePlayManager.instance.bf.unitController.sortByOrder();
		}

	}

	#endregion

	#region get conditions

	/// <summary>
	/// T is looked up in Condition.CategoryMapping. An unmapped type logs and returns null, and a
	/// category with no bucket also gives null, while an empty bucket gives an empty list. Each
	/// entry is cast to T, so an entry that is not a T throws InvalidCastException.
	/// </summary>
	public List<T> getConditions<T>() {
		System.Type type = typeof(T);
		if (!Condition.CategoryMapping.ContainsKey(type)) {
			Debug.LogError("[ConditionManager][getConditions] Get condition with undefined type: " + type);
			return null;
		}

		Condition.Category category = Condition.CategoryMapping[type];
		List<T> conditions = null;
		if (_dictionary.ContainsKey(category)) {
			conditions = new List<T>(_dictionary[category].Count);
			foreach (object con in _dictionary[category]) {
				conditions.Add((T) con);
			}
		}

		return conditions;
	}

	public List<Condition> getConditions()
	{
		// Returns null rather than an empty list when there are no buckets; otherwise buckets are
		// concatenated in dictionary order, each already sorted by weight.
		if (_dictionary == null || _dictionary.Count == 0) return null;

		List<Condition> list = new List<Condition>();
		foreach (KeyValuePair<Condition.Category, List<Condition>> kv in _dictionary)
		{
			list.AddRange(kv.Value);
		}

		return list;
	}

	#endregion

	#region private function

	private void mergeConditions(Condition.Category category) {
		if (_dictionary.ContainsKey(category) && _dictionary[category] != null) {
			List<Condition> list = _dictionary[category];
			// List.Sort is not stable and moves items while it runs, so the tie-break reads
			// insertion positions from this copy taken before sorting.
			List<Condition> added = new List<Condition>(list);
			// Sorts ascending by weight, so lookups that read the last entry get the heaviest
			// condition and those reading index 0 get the lightest. Equal weights put the later
			// added condition first, so a merge by the first one keeps the newest.
			list.Sort((x, y) => {
				int xWeight = x.getWeight();
				int yWeight = y.getWeight();
				if (xWeight == yWeight) return added.IndexOf(y).CompareTo(added.IndexOf(x));
				return xWeight.CompareTo(yWeight);
			});
			// _mergeSameWeight edits and returns the same list object, so the merge lands directly
			// in the dictionary's bucket.
			list = _mergeSameWeight(list);
		}
	}

	/// <summary>
	/// Walks the sorted list and passes each run of equal weight to that run's first condition to
	/// merge. For weights 100,100,101 the run at indices 0–1 is cut out, merged and re-inserted at
	/// the same place, and i is moved by the change in size. The loop goes one step past the end so the
	/// final run is also flushed.
	/// </summary>
	private List<Condition> _mergeSameWeight(List<Condition> list) {
		// The sentinel lies below any weight used here, so index 0 opens the first run.
		int prevWeight = -9999;
		int lastIndex = 0, currentWeight = 0;
		
		for (int i = 0; list.Count >= i ; i++) {
			if (i != list.Count) {
				currentWeight = list[i].getWeight();
				// An equal weight extends the current run; because the list is sorted ascending, a
				// higher weight is what ends it.
				if (currentWeight <= prevWeight) {
					continue;	
				}
			}
			
			prevWeight = currentWeight;
			int count = i - lastIndex;
			
			if (count > 1) {
				List<Condition> subList = list.GetRange(lastIndex, count);
				
				// Worked case for weights 100,100,101 where the merge keeps one item: at i = 2 the
				// run count is 2 and i drops to 0. The merge returns one item, so i rises to 1 and
				// lastIndex = 1 opens the run at the 101 entry.
				i -= subList.Count; 
				list.RemoveRange(lastIndex, count);
				
				// The tie-break puts the newest condition of a weight first, so that condition's
				// class chooses the merge policy for the whole run.
				subList = subList[0].mergeSameWeight(subList);  //use first one to merge sublist
				
		        list.InsertRange(lastIndex, subList);
				
				i += subList.Count;
			}
			
			lastIndex = i;
		}

		return list;
	}

	private void dictionarySafeAdd(Dictionary<Condition.Category, List<Condition>> dic, Condition.Category category, Condition con) {
		if (!dic.ContainsKey(category)) {
			dic.Add(category, new List<Condition>());
		}

		dic[category].Add(con);
	}

	#endregion

	#region interface

	/// <summary>
	/// Each entry implementing ICanDoAction can veto the action, and entries that don't are
	/// skipped. isActive is not checked, and an empty or missing bucket allows the action.
	/// </summary>
	public bool checkActionConditions() {
		if (_dictionary.ContainsKey(Condition.Category.CanDoAction) && _dictionary[Condition.Category.CanDoAction].Count > 0) {
			ICanDoAction con = null;
			for (int i = 0; i < _dictionary[Condition.Category.CanDoAction].Count; ++i) {
				con = _dictionary[Condition.Category.CanDoAction][i] as ICanDoAction;
                if (con != null && !con.canDoAction()) {
					return false;
				}
			}
			return true;
		} else {
			return true;
		}
	}

	/// <summary>
	/// Scans in the same order as checkActionConditions, so the text comes from the first condition
	/// that blocks, or is null when none does.
	/// </summary>
	public string getCannotDoActionDesc () {
		if (_dictionary.ContainsKey(Condition.Category.CanDoAction) && _dictionary[Condition.Category.CanDoAction].Count > 0) {
			ICanDoAction con = null;
			for (int i = 0; i < _dictionary[Condition.Category.CanDoAction].Count; ++i) {
				con = _dictionary[Condition.Category.CanDoAction][i] as ICanDoAction;
                if (con != null && !con.canDoAction()) {
					return con.descriptionForCannotPlayDialog();
				}
			}
			return null;
		} else {
			return null;
		}
	}
		
	/// <summary>
	/// Starts from originalPower and feeds it through each active modifier in ascending weight
	/// order. A negative result clamps to 0 only on this path. Example: 3 through modifiers of -2
	/// and -4 becomes 1, then -3, and 0 is returned.
	/// </summary>
	public float getPower () {
		float power;
		if (_dictionary.ContainsKey(Condition.Category.ModifyPower) && _dictionary[Condition.Category.ModifyPower].Count > 0) {
			power = _chessman.originalPower;

			List<Condition> list = _dictionary[Condition.Category.ModifyPower];
			IModifyPower con = null;
			for (int i = 0; i < list.Count; ++i) {
				if (!list[i].isActive()) continue;

				con = list[i] as IModifyPower;
				power = con.updatePower(power);
			}

			if (power < 0) return 0;
		} else {
			power = _chessman.originalPower;
		}

		return power;
	}
	
	/// <summary>
	/// The same fold as getPower, applied over ModifyMaxHp from originalHp.
	/// </summary>
	public float getMaxHp () {
		float hp;
		if (_dictionary.ContainsKey(Condition.Category.ModifyMaxHp) && _dictionary[Condition.Category.ModifyMaxHp].Count > 0) {
			hp = _chessman.originalHp;

			List<Condition> list = _dictionary[Condition.Category.ModifyMaxHp];
            IModifyMaxHp con = null;
			for (int i = 0; i < list.Count; ++i) {
				if (!list[i].isActive()) continue;

				con = list[i] as IModifyMaxHp;
				hp = con.updateMaxHp(hp);
			}
			
			if (hp < 0) return 0;
		} else {
			hp = _chessman.originalHp;
		}
		
		return hp;
	}

	/// <summary>
	/// The base score is the current power for a negative input, power plus the input for a
	/// positive one, and 0 for zero; with power 3, an input of 2 gives 5. Only the first, lightest
	/// ModifyMorale condition may then rewrite it, seeing both the raw input and this base.
	/// </summary>
	public float getKeepScore (float originalScore) {
		float score;

		if (originalScore < 0) 		score = _chessman.power;
		else if (originalScore > 0)	score = _chessman.power + originalScore;
		else 						score = 0;

		if (_dictionary.ContainsKey(Condition.Category.ModifyMorale) && _dictionary[Condition.Category.ModifyMorale].Count > 0) {
			score = (_dictionary[Condition.Category.ModifyMorale][0] as IModifyMorale).modifyKeepScore(originalScore, score);
		}

		return score;
	}

	/// <summary>
	/// The heaviest EnemyFilter replaces the camp test entirely. With no filter, any camp other
	/// than the chessman's own is an enemy.
	/// </summary>
	public bool isEnemy (DCPlayer.Camp targetCamp) {
		if (_dictionary.ContainsKey(Condition.Category.EnemyFilter) && _dictionary[Condition.Category.EnemyFilter].Count > 0) {
			int count = _dictionary[Condition.Category.EnemyFilter].Count - 1;
			return (_dictionary[Condition.Category.EnemyFilter][count] as IEnemyFilter).isEnemy(targetCamp);
		} else {
			return !_chessman.camp.Equals(targetCamp);
		}
	}

	public bool isElite () {
		if (_dictionary.ContainsKey(Condition.Category.IsElite) && _dictionary[Condition.Category.IsElite].Count > 0) {
			int count = _dictionary[Condition.Category.IsElite].Count - 1;
			return (_dictionary[Condition.Category.IsElite][count] as IIsElite).isElite();
		} else {
			return false;
		}
	}

	public int getCapabilityFilterLevel () {
		if (_dictionary.ContainsKey(Condition.Category.CapabilityFilter) && _dictionary[Condition.Category.CapabilityFilter].Count > 0) {
			int count = _dictionary[Condition.Category.CapabilityFilter].Count - 1;
			UnitController.CapabilityFilterLevel result = (_dictionary[Condition.Category.CapabilityFilter][count] as ICapabilityFilter).getCapabilityFilter();
			return (int) result;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// A negative answer is returned at once; otherwise the last positive answer is kept. Example:
	/// answers 2, 0, 3 give 3; answers 2, -1 give -1; all zeros give 0.
	/// </summary>
	public int wouldBeTarget() {
		if (_dictionary.ContainsKey(Condition.Category.ModifyCombatTarget) &&
			_dictionary[Condition.Category.ModifyCombatTarget].Count > 0) {
			int wouldBeTarget = 0;

			foreach (object con in _dictionary[Condition.Category.ModifyCombatTarget]) {
				int res = (con as IModifyCombatTarget).wouldBeTarget();
				if (res < 0) return res;
				if (res > 0) wouldBeTarget = res;
			}

			return wouldBeTarget;
		} else {
			return 0;
		}
	}

	public bool canCounterAttack() {
		if (_dictionary.ContainsKey(Condition.Category.CanCounterAttack) && _dictionary[Condition.Category.CanCounterAttack].Count > 0) {
			int count = _dictionary[Condition.Category.CanCounterAttack].Count - 1;
			return (_dictionary[Condition.Category.CanCounterAttack][count] as ICanCounterAttack).canCounterAttack();
		} else {
			return false;
		}
	}

	/// <summary>
	/// The heaviest entry wins, so a DragonFlame at weight 101 overrides a plain Diffusion at 100.
	/// </summary>
	public float getDiffusionPower() {
		if (_dictionary.ContainsKey(Condition.Category.Diffusion) && _dictionary[Condition.Category.Diffusion].Count > 0) {
			int count = _dictionary[Condition.Category.Diffusion].Count - 1;
			return (_dictionary[Condition.Category.Diffusion][count] as IDiffusion).getDiffusionPower();
		} else {
			return 0;
		}
	}

	public float updateDiffusionPower(Chessman target, float oldPower) {
		if (_dictionary.ContainsKey(Condition.Category.Diffusion) && _dictionary[Condition.Category.Diffusion].Count > 0) {
			int count = _dictionary[Condition.Category.Diffusion].Count - 1;
			IDiffusion con = _dictionary[Condition.Category.Diffusion][count] as IDiffusion;	
			return con.updateDiffusionPower(target, oldPower);
		} else {
			return oldPower;
		}
	}

	/// <summary>
	/// Unlike the other single-answer queries, this reads index 0, the lightest entry.
	/// </summary>
	public bool canCombatAgain() {
		if (_dictionary.ContainsKey(Condition.Category.CanCombatAgain) && _dictionary[Condition.Category.CanCombatAgain].Count > 0) {
			return (_dictionary[Condition.Category.CanCombatAgain][0] as ICanCombatAgain).canCombatAgain();
		} else {
			return false;
		}
	}

	/// <summary>
	/// Stunned (102) outranks Shackled (101) and Intermittent (100), so an Intermittent's resting
	/// state decides only when no heavier disabler is present.
	/// </summary>
	public bool combatDisabled() {
		if (_dictionary.ContainsKey(Condition.Category.DisableCombat) && _dictionary[Condition.Category.DisableCombat].Count > 0) {
			int count = _dictionary[Condition.Category.DisableCombat].Count - 1;
			return (_dictionary[Condition.Category.DisableCombat][count] as IDisableCombat).combatDisabled();
		} else {
			return false;
		}
	}

    /// <summary>
    /// Each ModifyDamage condition receives the table the previous one returned, in ascending
    /// weight order, so heavier conditions see it last. Inactive entries are not skipped.
    /// </summary>
    public Hashtable modifyDamage(Hashtable willTakeDamageData) {
		if (_dictionary.ContainsKey(Condition.Category.ModifyDamage) && _dictionary[Condition.Category.ModifyDamage].Count > 0) {
			foreach (object con in _dictionary[Condition.Category.ModifyDamage]) {
				IModifyDamage modifyDamageCondition = con as IModifyDamage;
                willTakeDamageData = modifyDamageCondition.modifyDamageData(willTakeDamageData);
			}
            return willTakeDamageData;
		} else {
            return willTakeDamageData;
		}
	}

	/// <summary>
	/// The same chaining over LateModifyDamage, where Defense subtracts and AbsoluteProtection
	/// caps, so weight order changes the result.
	/// </summary>
	public Hashtable lateModifyDamage(Hashtable damageData) {
		if (_dictionary.ContainsKey(Condition.Category.LateModifyDamage) && _dictionary[Condition.Category.LateModifyDamage].Count > 0) {
			foreach (object con in _dictionary[Condition.Category.LateModifyDamage]) {
				ILateModifyDamage modifyDamageCondition = con as ILateModifyDamage;
				damageData = modifyDamageCondition.lateModifyDamageData(damageData);
			}
			return damageData;
		} else {
			return damageData;
		}
	}

	/// <summary>
	/// Uses the precalculation hook of the same LateModifyDamage conditions, not ModifyDamage, so
	/// only the late adjustments appear in the precalculated table.
	/// </summary>
	public Hashtable preCalculateDamage(Hashtable damageData) {
		if (_dictionary.ContainsKey(Condition.Category.LateModifyDamage) && _dictionary[Condition.Category.LateModifyDamage].Count > 0) {
			foreach (object con in _dictionary[Condition.Category.LateModifyDamage]) {
				ILateModifyDamage modifyDamageCondition = con as ILateModifyDamage;
				damageData = modifyDamageCondition.preCalculateDamage(damageData);
			}
			return damageData;
		} else {
			return damageData;
		}
	}

	public int getBattleOrderOffset() {
		if (_dictionary.ContainsKey(Condition.Category.ModifyBattleOrder) && _dictionary[Condition.Category.ModifyBattleOrder].Count > 0) {
			int count = _dictionary[Condition.Category.ModifyBattleOrder].Count - 1;
			return (_dictionary[Condition.Category.ModifyBattleOrder][count] as IModifyBattleOrder).getOrderOffset();
		} else {
			return 0;
		}
	}

	#endregion
}
