/*
 * Defines the JSON shapes for chessman versions, store transactions, server replies and dungeon
 * setup, plus FilterData, which saves sort choices and sorts chess pieces, special-smelt entries
 * and companions. ConnectionData<T>.json2Data turns a server reply into a typed object through
 * JsonFx. FilterData keeps each sort choice in PlayerPrefs as the enum's integer, and readSorting
 * clamps it back into range. The chess and smelt sorts copy the input array into a new List, then
 * sort it with comparators that look up ChessmanData through ResourceLoader.instance. Most chess
 * comparators fall back to compareChess for ties. The localized label arrays are built on first
 * request and cached in static fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;


//*********    PlayerData    **********//
public class ChessmanVersionData : JsonData<ChessmanVersionData> {
	public int version;
	public Dictionary<string, ChessmanData> dictionary;
}

public class DCTransaction {
	public string productIdentifier;
	public string transactionIdentifier;
	public string base64EncodedTransactionReceipt;
}

public class ConnectionData<T> {
	public ServerConnection.ErrorCode errorCode;
	public string code;
	public string errorMessage;
	public T result;
	/// <summary>
	/// Registers VectorConverter with the reader before deserializing, then casts the result with
	/// `as`, which yields null rather than throwing if the result is not a ConnectionData&lt;T&gt;.
	/// </summary>
	public static ConnectionData<T> json2Data(string json) {
		JsonReaderSettings jrs = new JsonReaderSettings();
		jrs.AddTypeConverter(new VectorConverter());
		JsonReader jr = new JsonReader(json, jrs);
		Type type = typeof(ConnectionData<T>);
		return jr.Deserialize(type) as ConnectionData<T>;
	}
}

//*********    DungeonData    **********//
public class ConditionData : JsonData<ConditionData>
{
	public string name;
	public Dictionary<string, string> param;
}

public class DungeonBehaviorData : JsonData<DungeonBehaviorData>
{
	public enum ConditionMethod
	{
		AND,
		OR
	};
	
	public int skillIndex;
	public float rate;
	public ConditionMethod conditionMethod;
	public ConditionData[] conditions;

	public ConditionData targetingStrategy;
	public ConditionData orderStrategy;
	
	/// <summary>
	/// A deserialized behavior whose JSON omits rate keeps 1.0, as long as the reader builds the
	/// object through this parameterless constructor.
	/// </summary>
	public DungeonBehaviorData(){
		rate = 1.0f;
	}
}

public class DungeonChessmanStartData : JsonData<DungeonChessmanStartData>
{
	public string id;
	public Vector3 point;
	public DCPlayer.Camp camp;
	public string customize;
	
	/// <summary>
	/// Empty start entry: no chessman id, origin point and the Dungeon camp; customize stays null
	/// here and in the other constructor.
	/// </summary>
	public DungeonChessmanStartData(){
		id = null;
		point = Vector3.zero;
		camp = DCPlayer.Camp.Dungeon;
	}
	
	/// <summary>
	/// chessmanCamp may be omitted, in which case the entry belongs to the Dungeon camp like the
	/// parameterless form.
	/// </summary>
	public DungeonChessmanStartData( string chessmanId, Vector3 startPoint, DCPlayer.Camp chessmanCamp = DCPlayer.Camp.Dungeon)
	{
		id = chessmanId;
		point = startPoint;
		camp = chessmanCamp;
	}
}

public class DungeonData : JsonData<DungeonData>
{
	public class LocalTestData : JsonData<LocalTestData> {
		public int fromTurn;
		public int toTurn;
		public TurnData[] box;
	}

	public class TurnData : JsonData<TurnData> {
		public string id;
		public int number;
	}

	public class StrategyData
	{
		public string name;
		public string[] chesspieces;
		public float skipRate;
		public Dictionary<string, string> param;
	}
	
	public StrategyData[] dungeonStrategy;
	
	public string dungeonHeroId;
	public DungeonBehaviorData[] dungeonHeroBehavior;
	
	public string[] dungeonChessmanList;
	
	public string[] heroChessmanList;
	public string[] heroLeaderList;

	public int redrawCount;
	public float playerMaxCampHp;
	public float dungeonMaxCampHp;
	public DungeonChessmanStartData[] startPoints;

	public CastleData[] castles;
	public CastleData defaultCastle;

	public ChestData[] dropChest;
	public ChestData[] specialChest;
	
    public string bgmName;

	public LocalTestData[] localData;

	public DungeonData()
	{
		// Both camp HP caps start at 200 and keep that value unless the dungeon JSON sets them.
		playerMaxCampHp = 200f;
		dungeonMaxCampHp = 200f;
	}

	public class ChestData : JsonData<ChestData> {
		public string chestId;
		public string chessId;
		public bool got;
		public string state;
		public Vector3 point;

		public ChestData () {
			// A new chest starts in state "not_showed" at (-1, -1, 0); the two-argument Vector3
			// constructor sets z to 0.
			state = "not_showed";
			point = new Vector3(-1, -1);
		}

		/// <summary>
		/// Reads chestId as an integer, so "12" gives 12. When parsing fails, for "abc" or null,
		/// TryParse sets v to 0 before the second return, so 0 comes back.
		/// </summary>
		public int turnOfDrop () {
			int v = -1;
			if (int.TryParse(chestId, out v)) {
				return v;
			}
			return v;
		}

	}
}

//*********    FilterData    **********//

// リーダー、ユニットの並び替え方法の定義。クライアントの端末に依存して良い
public class FilterData : JsonData<FilterData> {
	/// <summary>
	/// Member order matches the label order in getChessmanSortingNames, and PlayerPrefs stores the
	/// integer values, so reordering members changes how saved choices and label indexes map.
	/// </summary>
	public enum ChessSorting
	{
		CreateTimeDesc, RarityDesc, Rarity, CombatType, SummonCondition
	};
	
	public enum SpecialSmeltSorting {
		RarityDesc, Rarity
	};
	
    public enum FriendSorting {
        Rank, LoginDate
    }
    
    public enum CompanionSorting {
        Friend, Stranger
    }
	/// <summary>
	/// Label caches, filled on the first call of their getter and then kept for the life of the
	/// process.
	/// </summary>
	private static string[] _specialSmeltNames;
    private static string[] _friendSortingNames;
    private static string[] _companionSortingNames;
	private static string[] _chessmanSortingNames = null;
	/// <summary>
	/// Only the first call uses l10n. Every later call returns the same cached array whatever
	/// localization is passed, so labels keep the language active at first use.
	/// </summary>
	public static string[] getChessmanSortingNames (DCLocalization l10n) {
		if (_chessmanSortingNames == null) {
			_chessmanSortingNames = new string[] {
				l10n.Get ("dialog_sort_create_at"),	// "作成順",
				l10n.Get ("dialog_sort_rarity_desc"),	// "レアリティ（降順）",
				l10n.Get ("dialog_sort_rarity"),	// "レアリティ（昇順）",
				l10n.Get ("dialog_sort_combat"),	// "攻撃属性",
				l10n.Get ("dialog_sort_summon_condition")	// "召喚条件",
			};
		}
		return _chessmanSortingNames;
	}

	public static string[] getSpecialSmeltSortingNames(DCLocalization l10n) {
		// Same lazy cache as the chessman labels; index 0 is descending rarity, matching
		// SpecialSmeltSorting.RarityDesc.
		if (_specialSmeltNames == null) {
			_specialSmeltNames = new string[]{
				l10n.Get("dialog_sort_rarity_desc"),	// "レアリティ（降順）",
				l10n.Get("dialog_sort_rarity"),	// "レアリティ（昇順）",
			};
		}
		return _specialSmeltNames;
	}
    
    public static string[] getFriendSortingNames(DCLocalization l10n)
    {
        // Index 0 labels Rank and index 1 labels LoginDate, in FriendSorting order.
        if (_friendSortingNames == null) {
            _friendSortingNames = new string[]{
                l10n.Get("dialog_sort_rank"),	// "ランク",
                l10n.Get("dialog_sort_login"),	// "ログイン",
            };
        }
        return _friendSortingNames;
    }
    
    public static string[] getCompanionSortingNames(DCLocalization l10n)
    {
        // Index 0 labels Friend and index 1 labels Stranger, in CompanionSorting order.
        if (_companionSortingNames == null) {
            _companionSortingNames = new string[]{
                l10n.Get("dialog_sort_friend_first"),	// "フレンド優先",
                l10n.Get("dialog_sort_stranger_first"),	// "ストレンジャー優先",
            };
        }
        return _companionSortingNames;
    }

	public static void writeSorting(string category, ChessSorting sorting) {
		// Saves the enum as an int under the caller's key; the matching readSorting overload must
		// be used with the same key to read it back.
		PlayerPrefs.SetInt(category, (int) sorting);
	}
	
	public static void writeSorting(string category, SpecialSmeltSorting sorting) {
		PlayerPrefs.SetInt(category, (int) sorting);
	}
	
    public static void writeSorting(string category, FriendSorting sorting)
    {
        PlayerPrefs.SetInt(category, (int) sorting);
    }
    
    public static void writeSorting(string category, CompanionSorting sorting)
    {
        PlayerPrefs.SetInt(category, (int) sorting);
    }
    
    public static ChessSorting readSorting(string category, ChessSorting defaultSorting)
    {
		// A missing key yields defaultSorting. The stored int is clamped to 0..count-1:
		// ChessSorting has five names, so max is 4, a stored 7 becomes SummonCondition and -2
		// becomes CreateTimeDesc. This relies on the enum values running from 0 without gaps.
		int value = PlayerPrefs.GetInt(category, (int) defaultSorting);
		int max = Enum.GetNames(typeof(ChessSorting)).Length - 1;
		value = Mathf.Clamp(value, 0, max);
		return (ChessSorting) value;
	}
	
	public static SpecialSmeltSorting readSorting(string category, SpecialSmeltSorting defaultSorting) {
		// Same clamp with two names, so any stored value above 1 reads as Rarity.
		int value = PlayerPrefs.GetInt(category, (int) defaultSorting);
		int max = Enum.GetNames(typeof(SpecialSmeltSorting)).Length - 1;
		value = Mathf.Clamp(value, 0, max);
		return (SpecialSmeltSorting) value;
	}
	
    public static FriendSorting readSorting(string category, FriendSorting defaultSorting)
    {
        // Clamped to 0..1, so out-of-range values read as LoginDate or Rank.
        int value = PlayerPrefs.GetInt(category, (int) defaultSorting);
        int max = Enum.GetNames(typeof(FriendSorting)).Length - 1;
        value = Mathf.Clamp(value, 0, max);
        return (FriendSorting) value;
    }
    
    public static CompanionSorting readSorting(string category, CompanionSorting defaultSorting)
    {
        // Clamped to 0..1, so out-of-range values read as Stranger or Friend.
        int value = PlayerPrefs.GetInt(category, (int) defaultSorting);
        int max = Enum.GetNames(typeof(CompanionSorting)).Length - 1;
        value = Mathf.Clamp(value, 0, max);
        return (CompanionSorting) value;
    }
    
    public static List<BoxData.ChessData> sortChesspieces(BoxData.ChessData[] list, ChessSorting sorting)
    {
        // Keeps both leaders and units, so only the sort is applied.
        return sortChesspieces(list, sorting, true, true);
    }
    
    public static List<BoxData.ChessData> sortChesspieces(BoxData.ChessData[] list, ChessSorting sorting, bool hasLeader, bool hasUnit)
    {
		// A null array gives null, not an empty list.
		if (list == null)
		{
			return null;
		}
		
		// Copying into a new List leaves the caller's array in its original order.
		List<BoxData.ChessData> listChess = new List<BoxData.ChessData>(list);
		ResourceLoader rl = ResourceLoader.instance;
		// 条件に合わないチェスを削る
		if (!hasLeader || !hasUnit) {
			ChessmanData chessmanData;
			// Runs backwards so RemoveAt does not shift unvisited entries. Only Leader or Unit
			// entries that are excluded are dropped; chessmen of any other type always stay.
			for (int i = listChess.Count - 1; i >= 0; i--) {
				chessmanData = rl.getChessmanData(listChess[i].chessId);
				if (chessmanData.type == Chessman.ChessmanType.Leader && !hasLeader) {
					listChess.RemoveAt(i);
				} else if (chessmanData.type == Chessman.ChessmanType.Unit && !hasUnit) {
					listChess.RemoveAt(i);
				}
			}
		}

		switch (sorting)
		{
			case ChessSorting.CreateTimeDesc: {
                return sortByCreateTimeDesc(listChess, rl);
            }
			case ChessSorting.RarityDesc: {
				return sortByRarityDesc(listChess, rl);
			}
			case ChessSorting.Rarity: {
                return sortByRarity(listChess, rl);
            }
            case ChessSorting.CombatType: {
                return sortByCombatType(listChess, rl);
            }
            case ChessSorting.SummonCondition: {
                return sortBySummonCondition(listChess, rl);
            }
            // Reached only by integers cast to ChessSorting outside its members, which fall back
            // to newest first.
            default: {
                return sortByCreateTimeDesc(listChess, rl);
            }
		}
    }

    private static List<BoxData.ChessData> sortByCreateTimeDesc(List<BoxData.ChessData> list, ResourceLoader rl) {
        // Newest createAt first. Ties go to compareChess without preloaded data, so it looks both
        // chessmen up itself.
        list.Sort((BoxData.ChessData x, BoxData.ChessData y) => 
        {
            // 作成が遅いもの順（Primaryキーが新しいもの順）
            int result = -1 * x.createAt.CompareTo(y.createAt);
            if (result == 0)
            {
                return compareChess(x, y);
            }
            else
            {
                return result;
            }
        });
        return list;
    }
    
    private static List<BoxData.ChessData> sortByRarityDesc(List<BoxData.ChessData> list, ResourceLoader rl) {
        list.Sort((BoxData.ChessData x, BoxData.ChessData y) =>
        {
            ChessmanData dataX = rl.getChessmanData(x.chessId);
            ChessmanData dataY = rl.getChessmanData(y.chessId);
            
            // レア度の逆順（Primaryキーがレア度の逆順）
            int rarityX = dataX.rarity;
            int rarityY = dataY.rarity;
            // Adding 100 lifts every leader above every unit in this descending order while
            // rarities stay below 100: a leader of rarity 3 scores 103 and beats a unit of rarity
            // 5.
            if (dataX.type == Chessman.ChessmanType.Leader) { rarityX += 100; }
            if (dataY.type == Chessman.ChessmanType.Leader) { rarityY += 100; }
            
            int result = -1 * rarityX.CompareTo(rarityY);
            if (result == 0)
            {
                return compareChess(x, y, dataX, dataY);
            }
            else
            {
                return result;
            }
        });
        
        return list;
    }
    
    private static List<BoxData.ChessData> sortByRarity(List<BoxData.ChessData> list, ResourceLoader rl) {
        list.Sort((BoxData.ChessData x, BoxData.ChessData y) =>
        {
            ChessmanData dataX = rl.getChessmanData(x.chessId);
            ChessmanData dataY = rl.getChessmanData(y.chessId);
            
            // レア度の順（Primaryキーがレア度の順）
            int rarityX = dataX.rarity;
            int rarityY = dataY.rarity;
            // With the same +100 offset in ascending order, all units come before all leaders.
            if (dataX.type == Chessman.ChessmanType.Leader) { rarityX += 100; }
            if (dataY.type == Chessman.ChessmanType.Leader) { rarityY += 100; }
            
            int result = rarityX.CompareTo(rarityY);
            if (result == 0)
            {
                return compareChess(x, y, dataX, dataY);
            }
            else
            {
                return result;
            }
        });
        
        return list;
    }
    
    private static List<BoxData.ChessData> sortByCombatType(List<BoxData.ChessData> list, ResourceLoader rl) {
        list.Sort((BoxData.ChessData x, BoxData.ChessData y) =>
        {
            ChessmanData dataX = rl.getChessmanData(x.chessId);
            ChessmanData dataY = rl.getChessmanData(y.chessId);
            
            // Only the first combat component of each list is ranked, through getUnitCombatValue.
            List<ChessmanComponentData> cccListX = dataX.getComponents<IUnitCombat>();
            List<ChessmanComponentData> cccListY = dataY.getComponents<IUnitCombat>();

            // 攻撃タイプの小さい順（Primaryキーが攻撃タイプ）
            int result = getUnitCombatValue(cccListX).CompareTo(getUnitCombatValue(cccListY));
            if (result == 0)
            {
                return compareChess(x, y, dataX, dataY);
            }
            else
            {
                return result;
            }
        });
        
        return list;
    }
    
    private static List<BoxData.ChessData> sortBySummonCondition(List<BoxData.ChessData> list, ResourceLoader rl) {
        list.Sort((BoxData.ChessData x, BoxData.ChessData y) =>
        {
            ChessmanData dataX = rl.getChessmanData(x.chessId);
            ChessmanData dataY = rl.getChessmanData(y.chessId);
            
            // Only the first action component is ranked, through getChessmanActionValue, so the
            // most negative values come first.
            List<ChessmanComponentData> cccListX = dataX.getComponents<IChessmanAction>();
            List<ChessmanComponentData> cccListY = dataY.getComponents<IChessmanAction>();
            
            // 召喚条件の小さい順（Primaryキーが召喚条件）
            int result = getChessmanActionValue(cccListX).CompareTo(getChessmanActionValue(cccListY));
            if (result == 0)
            {
                return compareChess(x, y, dataX, dataY);
            }
            else
            {
                return result;
            }
        });
        
        return list;
    }
    
    
    // CombatのComponent値を返す。
    private static int getUnitCombatValue( List<ChessmanComponentData> combats ) {
        // Ranks the first combat component. No component gives 100 (last); AttackNearOne 0;
        // RemoteAttack 10+range; CrossOne 20; PenetrationAttack 30+range; any other name 50. range
        // defaults to 2, so a RemoteAttack without the param scores 12. A range of 25 scores 35
        // and so sorts after a PenetrationAttack with range 2 (32). int.Parse throws on a
        // non-numeric range.
        if (combats == null || combats.Count == 0) {
            return 100;
        }
        int range = 2;
        if (combats[0].name == "AttackNearOne") {
            return 0;
        }
        else if (combats[0].name == "RemoteAttack") {
            if (combats[0].param != null && combats[0].param.ContainsKey("range")) {
                range = int.Parse(combats[0].param["range"]);
            }
            return 10 + range;
        }
        else if (combats[0].name == "CrossOne") {
            return 20;
        }
        else if (combats[0].name == "PenetrationAttack") {
            if (combats[0].param != null && combats[0].param.ContainsKey("range")) {
                range = int.Parse(combats[0].param["range"]);
            }
            return 30 + range;
        }
        else {
            return 50;
        }
    }
    
    // Actionに属したComponentのIndex値を返す。
    private static int getChessmanActionValue (List<ChessmanComponentData> actions) {
        // Ranks the first action component. No component gives -100, so such chessmen sort first.
        // SacrificeAndMoveToBattlefield gives -10-amount, with amount defaulting to 1: -11, or -13
        // for amount 3, so larger sacrifices come earlier. MoveToBattlefield gives 0 and other
        // names 50. int.Parse throws on a non-numeric amount.
        if (actions == null || actions.Count == 0) {
            return -100;
        }
        int amount = 1;
        if (actions[0].name == "MoveToBattlefield") {
            return 0;
        }
        else if (actions[0].name == "SacrificeAndMoveToBattlefield") {
            if (actions[0].param != null && actions[0].param.ContainsKey("amount")) {
                amount = int.Parse(actions[0].param["amount"]);
            }
            return -10 - amount;
        }
        else {
            return 50;
        }
    }
    
    // Chessmanの比較ロジック
    private static int compareChess(BoxData.ChessData chessA, BoxData.ChessData chessB, ChessmanData dataA = null, ChessmanData dataB = null) {
        // Looks up ChessmanData only for arguments the caller did not pass, letting the sort
        // lambdas reuse their lookups.
        ResourceLoader rl = ResourceLoader.instance;
        if (dataA == null) {
            dataA = rl.getChessmanData(chessA.chessId);
        }
        if (dataB == null) {
            dataB = rl.getChessmanData(chessB.chessId);
        }

        // displayIdで整列
        string dispIdA = dataA.displayId;
        string dispIdB = dataB.displayId;
        // Shorter displayId first, so "9" sorts before "10". Equal lengths use culture-sensitive
        // string.Compare, and full ties go to the older createAt.
        int result = dispIdA.Length.CompareTo(dispIdB.Length);
        if (result == 0) {
            result = string.Compare(dispIdA, dispIdB);
            if (result == 0) {
            return chessA.createAt.CompareTo(chessB.createAt);
            } else {
                return result;
            }
        } else {
            return result;
        }
    }

	public static List<SpecialSmeltData> sortSpecialSmeltData (
		SpecialSmeltData[] list, SpecialSmeltSorting sorting) 
	{
		// null gives null; otherwise the array is copied, so the caller's order is kept.
		if (list == null) {
			return null;
		}

		List<SpecialSmeltData> smeltList = new List<SpecialSmeltData> (list);
		ResourceLoader rl = ResourceLoader.instance;
		switch (sorting) {
		case SpecialSmeltSorting.Rarity: {
			return sortSmeltDataByRarity (smeltList, rl);
		}
		case SpecialSmeltSorting.RarityDesc:
		// RarityDesc and any out-of-range value both sort by descending rarity.
		default: {
			return sortSmeltDataByRarityDesc (smeltList, rl);
		}
		}
	}
	
	private static List<SpecialSmeltData> sortSmeltDataByRarityDesc (List<SpecialSmeltData> smeltList, ResourceLoader rl) {
		smeltList.Sort((SpecialSmeltData x, SpecialSmeltData y) => {
			// Rarity comes straight from the target chessman, with no leader offset as in the
			// chess sorts. Ties fall back to string.Compare on targetId.
			ChessmanData dataX = rl.getChessmanData(x.targetId);
			ChessmanData dataY = rl.getChessmanData(y.targetId);
			int result = -1 * dataX.rarity.CompareTo(dataY.rarity);
			if (result == 0) {
				return string.Compare(x.targetId, y.targetId);
			} else {
				return result;
			}
		});
		return smeltList;
	}
	
	private static List<SpecialSmeltData> sortSmeltDataByRarity (List<SpecialSmeltData> smeltList, ResourceLoader rl) {
		smeltList.Sort((SpecialSmeltData x, SpecialSmeltData y) => {
			ChessmanData dataX = rl.getChessmanData(x.targetId);
			ChessmanData dataY = rl.getChessmanData(y.targetId);
			// Ascending mirror of the descending smelt sort, with the same targetId tie-break.
			int result = dataX.rarity.CompareTo(dataY.rarity);
			if (result == 0) {
				return string.Compare(x.targetId, y.targetId);
			} else {
				return result;
			}
		});
		return smeltList;
	}
    
    // Friendの並び替えロジック
    public static List<RelationshipData.CompanionData> sortFriends(RelationshipData.CompanionData[] friends, FriendSorting sorting)
    {
        // friends is copied into a new List, so the caller's array order is kept; a null array
        // makes the List constructor throw ArgumentNullException.
        List<RelationshipData.CompanionData> list = new List<RelationshipData.CompanionData>(friends);
        switch (sorting) {
            case FriendSorting.LoginDate: {
                return sortPlayersByLoginDate(list);
            }
            case FriendSorting.Rank:
            default:
            {
                return sortPlayersByRank(list);
            }
        }
    }
    
    // Companionの並び替えロジック
    public static List<RelationshipData.CompanionData> sortCompanions(List<RelationshipData.CompanionData> companions, CompanionSorting sorting)
    {
        // Unlike the other sorts, this reorders the caller's list in place and returns the same
        // instance.
        switch (sorting) {
            case CompanionSorting.Stranger: {
                return sortPlayersByStranger(companions);
            }
            case CompanionSorting.Friend:
            default:
            {
                return sortPlayersByFriend(companions);
            }
        }
    }
    
    private static List<RelationshipData.CompanionData> sortPlayersByRank(List<RelationshipData.CompanionData> players)
    {
        players.Sort((RelationshipData.CompanionData x, RelationshipData.CompanionData y) =>
        {
            // Highest rank first. List.Sort is not stable, so players of equal rank may come back
            // in any order.
            return -1 * x.player.rank.CompareTo(y.player.rank);
        });
        return players;
    }
    
    private static List<RelationshipData.CompanionData> sortPlayersByLoginDate(List<RelationshipData.CompanionData> players)
    {
        players.Sort((RelationshipData.CompanionData x, RelationshipData.CompanionData y) =>
        {
            // Smallest lastTokenTime first, with no tie-break.
            return x.player.lastTokenTime.CompareTo(y.player.lastTokenTime);
        });
        return players;
    }
    
    /**
     * ストレンジャー優先のソート手順
     * 1. isStranger == trueが上位
     * 2. isStranger == trueの中でavailable == trueが上位（リーダーが剥がされていなければ）
     * 3. isStranger == falseの中でavailable == trueが上位（リーダーが剥がされていなければ）
     * 4. 上記が同条件ならば
     *   a. サポートリーダーIDの文字列の長さが短い方が上位
     *   b. 長さが同じならば、サポートリーダーIDの文字列の辞書順（昇順）が上位
     */
    private static List<RelationshipData.CompanionData> sortPlayersByStranger(List<RelationshipData.CompanionData> players)
    {
        // Scores each side as 1000 for a stranger plus 100 if available, then sorts the scores
        // descending. An available stranger scores 1100, an unavailable stranger 1000, an
        // available friend 100 and an unavailable friend 0, giving steps 1-3 in that order.
        players.Sort((RelationshipData.CompanionData x, RelationshipData.CompanionData y) =>
        {
            int resultX = 0;
            int resultY = 0;
            // 1., 3.
            if (x.isStranger) {
                resultX += 1000;
            }
            //2., 3.
            if (x.available) {
                resultX += 100;
            }
            // 1., 3.
            if (y.isStranger) {
                resultY += 1000;
            }
            // 2., 3.
            if (y.available) {
                resultY += 100;
            }
            
            int result = -1 * resultX.CompareTo(resultY);
            // 未解決なら4.
            if (result == 0)
            {
                // Step 4 compares support leader id length first, then culture-sensitive
                // string.Compare; getSupportLeader is called anew for each comparison.
                result = x.player.getSupportLeader().Length.CompareTo(y.player.getSupportLeader().Length);
                if (result == 0) {
                    return string.Compare(x.player.getSupportLeader(), y.player.getSupportLeader ());
                } else {
                    return result;
                }
            }
            else
            {
                return result;
            }
        });
        return players;
    }
    
    /**
     * フレンド優先のソート手順
     * 1. isStranger == falseが上位
     * 2. isStranger == falseの中で、available == trueが上位（リーダーが剥がされていなければ）
     * 3. isStranger == trueの中で、available == trueが上位（リーダーが剥がされていなければ）
     * 4. 上記が同条件ならば
     *   a. サポートリーダーIDの文字列の長さが短い方が上位
     *   b. 長さが同じならば、サポートリーダーIDの文字列の辞書順（昇順）が上位
     */
    private static List<RelationshipData.CompanionData> sortPlayersByFriend(List<RelationshipData.CompanionData> players)
    {
        // Same scoring as the stranger sort with the 1000 bonus moved to non-strangers: an
        // available friend scores 1100, an unavailable friend 1000, an available stranger 100 and
        // an unavailable stranger 0.
        players.Sort((RelationshipData.CompanionData x, RelationshipData.CompanionData y) =>
        {
            int resultX = 0;
            int resultY = 0;
            // 1., 3.
            if (!x.isStranger) {
                resultX += 1000;
            }
            // 2., 3.
            if (x.available) {
                resultX += 100;
            }
            // 1., 3.
            if (!y.isStranger) {
                resultY += 1000;
            }
            // 2., 3.
            if (y.available) {
                resultY += 100;
            }
            int result = -1 * resultX.CompareTo(resultY);
            // 未解決なら4.
            if (result == 0)
            {
                // Ties use the same support-leader length-then-text order as the stranger sort.
                result = x.player.getSupportLeader().Length.CompareTo(y.player.getSupportLeader().Length);
                if (result == 0) {
                    return string.Compare(x.player.getSupportLeader(), y.player.getSupportLeader ());
                } else {
                    return result;
                }
            }
            else
            {
                return result;
            }
        });
        return players;
    }
}
