// Part of the game-server stand-in: server settings, accounts and sign-in (checkServerConfig,
// requestToken, createAccount, requestTransfer, requestSendTransferCode), the player's data and
// name. The pass the client sends (Authentication.getPass) is not checked: the protocol leaves it
// to the server, and the client relies on nothing about it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		void CheckClientVersion(Form form) {
			if (form.Optional("clientVersion") != seed.clientVersion)
				throw new ApiError(ServerConnection.ErrorCode.NeedUpdateClient, "", seed.clientVersion);
		}

		object CheckServerConfig(Form form) {
			CheckClientVersion(form);
			Settings.serverTime = Now;
			return Settings;
		}

		object RequestToken(Form form) {
			CheckClientVersion(form);
			Account account;
			if (!accountsByKey.TryGetValue(form.Text("key"), out account))
				throw new ApiError(ServerConnection.ErrorCode.NoAccount, "", "No account has this key.");
			return new Dictionary<string, string> { { "token", IssueToken(account) } };
		}

		/// <summary>A new account is a copy of the seed's player: a first sign-in is a new player.</summary>
		object CreateAccount(Form form) {
			CheckClientVersion(form);
			if (Settings.needLoginKey && Array.IndexOf(seed.loginKeys, form.Text("loginKey")) < 0)
				throw new ApiError(ServerConnection.ErrorCode.Unknown, "000008", "The login key is not valid.");

			Account account = new Account();
			account.Key = NewKey();
			account.Player = Json.Copy(seed.player);
			PlayerData player = account.Player;
			player.displayId = nextDisplayId++;
			string name = form.Text("playerName").Trim();
			if (name.Length > 0) player.playerName = name;
			player.lastPlayTime = Now;
			// The teams hold the box's own pieces, so a piece changed in the box is changed in its team.
			foreach (BoxData.ChessData piece in player._box.chesspieces) piece.createAt = Now;
			foreach (BoxData.TeamData team in player._box.teams) {
				team.leader = account.FindPiece(team.leader._id);
				team.member = Array.ConvertAll(team.member, m => account.FindPiece(m._id));
			}
			foreach (MessageData message in Json.Copy(seed.messages)) {
				message.createAt = Now;
				account.Inbox.Add(message);
			}
			account.FriendLimit = seed.friendLimit;
			accounts.Add(account);
			accountsByKey[account.Key] = account;
			return new Dictionary<string, string> { { "key", account.Key }, { "token", IssueToken(account) } };
		}

		static string NewKey() {
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>Moves the account to the asking device: a new key for it, the old key and code no longer work.</summary>
		object RequestTransfer(Form form) {
			int displayId;
			int.TryParse(Regex.Replace(form.Text("displayId"), "[^0-9]", ""), out displayId);
			Account account = FindAccount(displayId);
			if (account == null || account.Key == null)
				throw ApiError.Of(Authentication.ErrorCode.TransferIdNotFound, "No player has this id.");
			string code = form.Text("transferCode").Trim().ToUpperInvariant();
			if (account.TransferCode == null || account.TransferCode != code || account.TransferCodeExpires <= Now)
				throw ApiError.Of(Authentication.ErrorCode.TransferCodeIsNotValid, "The transfer code is not valid.");

			accountsByKey.Remove(account.Key);
			account.Key = NewKey();
			accountsByKey[account.Key] = account;
			account.TransferCode = null;
			foreach (string token in new List<string>(sessions.Keys)) {
				if (sessions[token].Account == account) sessions.Remove(token);
			}
			return new Dictionary<string, object> { { "key", account.Key }, { "displayId", account.Player.displayId } };
		}

		/// <summary>A new transfer code, delivered as a TransferCode message.</summary>
		object RequestSendTransferCode(Account account, Form form) {
			if (Now < account.LastTransferCodeTime.AddSeconds(Settings.transferCooldownSecond))
				throw ApiError.Of(Authentication.ErrorCode.TransferCodeCooldown, "A transfer code was sent recently.");
			account.LastTransferCodeTime = Now;
			account.TransferCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			account.TransferCodeExpires = Now.AddSeconds(Settings.transferCooldownSecond);

			MessageData message = NewMessage(MessageData.MessageTemplate.TransferCode, "Transfer code",
				"Player ID: {playerId}\nTransfer code: {transferCode}\nValid until: {expire}");
			message.messageParam = new Dictionary<string, object> {
				{ "transferCode", account.TransferCode },
				{ "expire", account.TransferCodeExpires.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) },
			};
			account.Inbox.Add(message);
			return "";
		}

		object GetPlayerData(Account account, Form form) {
			PlayerAndMissionData data = new PlayerAndMissionData();
			data.player = account.Player;
			data.missionData = MissionData();
			return data;
		}

		/// <summary>Stores the name as PlayerPostman.correctPlayerName and validatePlayerName would.</summary>
		object SetPlayerName(Account account, Form form) {
			string name = form.Text("playerName").Trim().Replace("\n", "");
			if (name.Length == 0 || Regex.IsMatch(name, @"[\\\/\[\]]"))
				throw ApiError.BadRequest("The name is empty or holds \\ / [ ].");
			account.Player.playerName = name;
			return name;
		}
	}
}
