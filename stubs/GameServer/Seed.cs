// Part of the game-server stand-in: the shape of the seed file (seed.json) and its loading, together
// with the chessman dictionary (chessmen.json, read whole: chessman id -> ChessmanData). The seed
// holds the client's own data classes, so it is written in the JSON the client reads.
using System;
using System.Collections.Generic;
using System.IO;

namespace NomadsServer
{
	internal sealed class Seed
	{
		/// <summary>The client version the server takes as current; any other gets NeedUpdateClient.</summary>
		public string clientVersion;
		public ServerSettingData settings;
		/// <summary>Login keys accepted by createAccount when settings.needLoginKey is true.</summary>
		public string[] loginKeys;
		public int chessmanVersion;
		public int stringVersion;
		public int smeltVersion;

		/// <summary>What every new account starts as (its displayId, times and names are set on creation).</summary>
		public PlayerData player;
		public int friendLimit;
		public MessageData[] messages;
		public int boxExtendSpace;
		public int friendExtendSpace;
		public int companionCooldownSeconds;
		/// <summary>Exp needed for each rank: rank = 1 + the index of the highest threshold reached.</summary>
		public int[] rankExp;
		public RewardData tutorialReward;
		/// <summary>Pieces handed out in turn by player/tryFirstPoke.</summary>
		public string[] firstPokePieces;
		/// <summary>Pieces handed out in turn by poke/poke.</summary>
		public string[] pokePieces;
		/// <summary>smelt/smelt gives the first of these rarer than the materials' average, else the last.</summary>
		public string[] smeltResults;

		public Dictionary<string, GiftCode> giftCodes;
		/// <summary>The app's package on Google Play, and the gems each of its products gives.</summary>
		public string packageName;
		public Dictionary<string, int> products;
		public PlayerMissionData missions;
		/// <summary>Key "missionType/groupId/missionId".</summary>
		public Dictionary<string, DungeonSeed> dungeons;
		/// <summary>Players who are not accounts, offered as companions (strangers).</summary>
		public PlayerInfoData[] companions;
		public NewsData news;
		/// <summary>How long news/getNews says the news is good for; 0: until the next midnight (UTC).</summary>
		public int newsLifetimeSeconds;

		public Dictionary<string, string> strings;
		public SpecialSmeltData[] smeltGuide;

		/// <summary>Read from chessmen.json, not from the seed file.</summary>
		internal Dictionary<string, ChessmanData> chessmen;

		public static string DefaultSeedFile {
			get { return Path.Combine(Folder, "seed.json"); }
		}

		public static string ChessmenFile {
			get { return Path.Combine(Folder, "chessmen.json"); }
		}

		static string Folder {
			get { return Path.GetDirectoryName(typeof(Seed).Assembly.Location); }
		}

		internal static Seed Load(string seedFile) {
			Seed seed = Json.Read<Seed>(File.ReadAllText(seedFile));
			seed.chessmen = Json.Read<Dictionary<string, ChessmanData>>(File.ReadAllText(ChessmenFile));
			seed.check();
			return seed;
		}

		/// <summary>Every piece the seed hands out must be in the dictionary, or the client cannot show it.</summary>
		void check() {
			List<string> ids = new List<string>();
			foreach (BoxData.ChessData piece in player._box.chesspieces) ids.Add(piece.chessId);
			ids.AddRange(firstPokePieces);
			ids.AddRange(pokePieces);
			ids.AddRange(smeltResults);
			foreach (SpecialSmeltData recipe in smeltGuide) {
				ids.Add(recipe.targetId);
				ids.AddRange(recipe.material);
			}
			foreach (GiftCode gift in giftCodes.Values) {
				if (gift.chesspieces != null) ids.AddRange(gift.chesspieces);
			}
			foreach (PlayerInfoData companion in companions) ids.AddRange(companion.supportLeader);
			foreach (DungeonSeed dungeon in dungeons.Values) {
				if (dungeon.dungeon.dungeonChessmanList != null) ids.AddRange(dungeon.dungeon.dungeonChessmanList);
			}
			foreach (string id in ids) {
				if (!chessmen.ContainsKey(ChessmanData.getChessId(id)))
					throw new InvalidDataException("The seed names chessman \"" + id + "\", which chessmen.json does not hold.");
			}
		}
	}

	internal sealed class GiftCode
	{
		public int coin;
		public int gem;
		public string[] chesspieces;
		public DateTime expires;
	}

	internal sealed class DungeonSeed
	{
		/// <summary>The dungeon side; for missions other than puzzles the server fills in the hero side.</summary>
		public DungeonData dungeon;
		public RewardData win;
		/// <summary>Given once, when the win passes the last sub-mission of the group.</summary>
		public RewardData clearGroup;
	}
}
