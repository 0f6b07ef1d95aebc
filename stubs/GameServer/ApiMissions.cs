// Part of the game-server stand-in: missions and battles (mission/getMissionData,
// mission/playMission, mission/battleRedraw, mission/verifyResult). The battle itself runs on the
// client; the server hands out the dungeon with the hero side filled in, takes the stamina, and on
// a reported win gives the rewards, the collected chests and the mission's progress.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		PlayerMissionData MissionData() {
			PlayerMissionData data = new PlayerMissionData();
			data.expired = Now.AddHours(1);
			data.mission = seed.missions.mission;
			data.puzzle = seed.missions.puzzle;
			data.special = seed.missions.special;
			data.training = seed.missions.training;
			return data;
		}

		object GetMissionData(Account account, Form form) {
			return MissionData();
		}

		PlayerMissionData.MissionGroupData[] Groups(string missionType) {
			switch (missionType) {
			case "mission": return seed.missions.mission;
			case "puzzle": return seed.missions.puzzle;
			case "special": return seed.missions.special;
			case "training": return seed.missions.training;
			}
			throw ApiError.BadRequest("No mission type " + missionType + ".");
		}

		/// <summary>The player's progress in a group (AchievementData), made when first needed.</summary>
		static AchievementData.MissionAchievementData Progress(Account account, string missionType, string groupId) {
			AchievementData achievement = account.Player._achievement;
			AchievementData.MissionAchievementData[] list =
				missionType == "mission" ? achievement.mission :
				missionType == "puzzle" ? achievement.puzzle :
				missionType == "special" ? achievement.special : achievement.training;
			list = list ?? new AchievementData.MissionAchievementData[0];
			AchievementData.MissionAchievementData progress = Array.Find(list, p => p.groupId == groupId);
			if (progress != null) return progress;

			progress = new AchievementData.MissionAchievementData();
			progress.groupId = groupId;
			progress.passed = new string[0];
			progress.played = new string[0];
			list = list.Append(progress).ToArray();
			switch (missionType) {
			case "mission": achievement.mission = list; break;
			case "puzzle": achievement.puzzle = list; break;
			case "special": achievement.special = list; break;
			default: achievement.training = list; break;
			}
			return progress;
		}

		static string[] With(string[] list, string item) {
			return list.Contains(item) ? list : list.Append(item).ToArray();
		}

		/// <summary>Rank as ExpManager.getRank counts it from the exp table.</summary>
		int Rank(int exp) {
			int rank = 1;
			for (int i = 0; i < seed.rankExp.Length; i++) {
				if (exp >= seed.rankExp[i]) rank = i + 1;
			}
			return rank;
		}

		object PlayMission(Account account, Form form) {
			string missionType = form.Text("missionType");
			string groupId = form.Text("groupId");
			string missionId = form.Text("missionId");
			PlayerMissionData.MissionGroupData group = Array.Find(Groups(missionType), g => g.groupId == groupId);
			if (group == null || !group.isOpened() || group.rankLimit > account.Player.rank)
				throw ApiError.BadRequest("No " + missionType + " group " + groupId + " open to the player.");
			PlayerMissionData.MissionData mission = Array.Find(group.getComputedMissionData(), m => m.missionId == missionId);
			DungeonSeed dungeon;
			if (mission == null || !seed.dungeons.TryGetValue(missionType + "/" + groupId + "/" + missionId, out dungeon))
				throw ApiError.BadRequest("No mission " + missionId + " in group " + groupId + ".");
			if (account.IsBoxFull()) throw ApiError.Of(ServerCode.BoxFull, "The box is full.");
			float stamina = account.Stamina(Now, Settings.staminaRecoverSeconds);
			if (stamina < mission.stamina) throw ApiError.Of(ServerCode.NotEnoughStamina, "Not enough stamina.");

			DungeonData data = Json.Copy(dungeon.dungeon);
			if (missionType != "puzzle") {
				BoxData.TeamData team = account.Box.teams[account.Box.selectedTeam];
				List<string> leaders = new List<string> { team.leader.chessId };
				int companionId = form.Int("companionId");
				if (companionId != -1) {
					string supportLeader = form.Text("supportLeader");
					Account companion = FindAccount(companionId);
					if (companion == null || companion == account || !companion.Info().supportLeader.Contains(supportLeader))
						throw ApiError.BadRequest("No companion " + companionId + " with leader " + supportLeader + ".");
					Friendship friend = account.FindFriend(companionId);
					if (friend != null) {
						if (friend.CooldownUntil > Now) throw ApiError.BadRequest("The companion is not available yet.");
						friend.CooldownUntil = Now.AddSeconds(seed.companionCooldownSeconds);
					}
					leaders.Add(supportLeader);
				}
				data.heroLeaderList = leaders.ToArray();
				data.heroChessmanList = Array.ConvertAll(team.member, m => m.chessId);
				data.redrawCount = -1;
			}

			account.Player.lastStamina = stamina - mission.stamina;
			account.Player.lastPlayTime = Now;
			AchievementData.MissionAchievementData progress = Progress(account, missionType, groupId);
			progress.played = With(progress.played, missionId);

			string battleId = "b" + (++battleCount);
			battles[battleId] = new Battle {
				Owner = account, MissionType = missionType, Group = group, Mission = mission, Dungeon = dungeon, Data = data,
			};
			ServerDungeonData reply = new ServerDungeonData();
			reply.battleId = battleId;
			reply.dungeonData = data;
			return reply;
		}

		Battle FindBattle(Account account, Form form) {
			Battle battle;
			if (!battles.TryGetValue(form.Text("battleId"), out battle) || battle.Owner != account)
				throw ApiError.BadRequest("No battle " + form.Text("battleId") + ".");
			return battle;
		}

		/// <summary>One redraw per battle; the reply is the new redrawCount.</summary>
		object BattleRedraw(Account account, Form form) {
			Battle battle = FindBattle(account, form);
			if (battle.Redrawn) throw ApiError.BadRequest("The hand was redrawn already.");
			battle.Redrawn = true;
			battle.Data.redrawCount = 1;
			return battle.Data.redrawCount;
		}

		/// <summary>The chess ids of the chests marked "1" in a comma list of flags, one per chest.</summary>
		static IEnumerable<string> Collected(DungeonData.ChestData[] chests, string flags) {
			if (chests == null || flags == null) yield break;
			string[] got = flags.Split(',');
			for (int i = 0; i < chests.Length && i < got.Length; i++) {
				if (got[i] == "1") yield return chests[i].chessId;
			}
		}

		object VerifyResult(Account account, Form form) {
			Battle battle = FindBattle(account, form);
			battles.Remove(form.Text("battleId"));
			PlayerData player = account.Player;
			RewardData won = new RewardData();
			won.chesspieces = new string[0];
			Dictionary<string, RewardData> reward = new Dictionary<string, RewardData> { { "battle", won } };

			if (form.Text("status") == BattlefieldData.BattleStatus.Win.ToString()) {
				won.coin = battle.Dungeon.win.coin;
				won.gem = battle.Dungeon.win.gem;
				won.exp = battle.Dungeon.win.exp;
				won.chesspieces = Collected(battle.Data.dropChest, form.Optional("drop"))
					.Concat(Collected(battle.Data.specialChest, form.Optional("special"))).ToArray();
				Give(account, won.coin, won.gem, won.chesspieces);
				player.exp += won.exp;

				AchievementData.MissionAchievementData progress = Progress(account, battle.MissionType, battle.Group.groupId);
				progress.passed = With(progress.passed, battle.Mission.missionId);
				if (!progress.allPassed && battle.Group.subMissions.All(m => progress.passed.Contains(m.missionId))) {
					progress.allPassed = true;
					if (battle.Dungeon.clearGroup != null) {
						reward["clearGroup"] = battle.Dungeon.clearGroup;
						Give(account, battle.Dungeon.clearGroup.coin, battle.Dungeon.clearGroup.gem, battle.Dungeon.clearGroup.chesspieces);
					}
				}

				int rank = Rank(player.exp);
				if (rank > player.rank) {
					player.rank = rank;
					player.lastStamina = player.maxStamina;
					player.lastPlayTime = Now;
					reward["rankUp"] = new RewardData();
				}
			}

			ServerBattleRewardData reply = new ServerBattleRewardData();
			reply.player = player;
			reply.reward = reward;
			return reply;
		}
	}
}
