// Part of the game-server stand-in: the tutorial steps the server records (player/finishTutorial,
// player/setFirstLeader, player/tryFirstPoke, player/keepFirstPoke).
using System;
using System.Collections.Generic;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		/// <summary>Marks a step done and gives the tutorial reward once; a step reported again (the
		/// client re-reports its last step) gets no reward.</summary>
		object FinishTutorial(Account account, Form form) {
			int index = form.Int("finishedIndex");
			bool[] tutorial = account.Player._achievement.tutorial;
			if (index < 0 || index >= tutorial.Length) throw ApiError.BadRequest("No tutorial step " + index + ".");
			PlayerAndRewardData reply = new PlayerAndRewardData();
			reply.player = account.Player;
			if (!tutorial[index]) {
				tutorial[index] = true;
				reply.reward = seed.tutorialReward;
				Give(account, seed.tutorialReward.coin, seed.tutorialReward.gem, seed.tutorialReward.chesspieces);
			}
			return reply;
		}

		/// <summary>The chosen leader joins the box and leads every team.</summary>
		object SetFirstLeader(Account account, Form form) {
			string leaderId = form.Text("leaderId");
			if (account.Player._achievement.firstLeaderSelected) throw ApiError.BadRequest("The first leader was chosen already.");
			if (ChessmanOf(leaderId).type != Chessman.ChessmanType.Leader) throw ApiError.BadRequest(leaderId + " is not a leader.");
			BoxData.ChessData leader = account.AddPiece(leaderId, Now);
			foreach (BoxData.TeamData team in account.Box.teams) team.leader = leader;
			account.Player._achievement.firstLeaderSelected = true;
			return account.Player;
		}

		/// <summary>The next of seed.firstPokePieces; the player may poke again until keeping one.</summary>
		object TryFirstPoke(Account account, Form form) {
			AchievementData achievement = account.Player._achievement;
			if (achievement.firstPokeFinished) throw ApiError.BadRequest("The first poke is done.");
			achievement.firstPoke = seed.firstPokePieces[account.FirstPokeCount++ % seed.firstPokePieces.Length];
			return new Dictionary<string, string> { { "chessId", achievement.firstPoke } };
		}

		object KeepFirstPoke(Account account, Form form) {
			AchievementData achievement = account.Player._achievement;
			if (achievement.firstPokeFinished || string.IsNullOrEmpty(achievement.firstPoke))
				throw ApiError.BadRequest("There is no first poke to keep.");
			account.AddPiece(achievement.firstPoke, Now);
			achievement.firstPokeFinished = true;
			return account.Player;
		}
	}
}
