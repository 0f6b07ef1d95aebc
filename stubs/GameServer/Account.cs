// Part of the game-server stand-in: one account's state (its player, inbox, friends, poke boards,
// transfer code) and the piece and stamina rules that several requests share. The companions of the
// seed are accounts too, without a key, so that friend requests can reach them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NomadsServer
{
	internal sealed class Account
	{
		/// <summary>The login key; null for a seeded companion, which never signs in.</summary>
		public string Key;
		/// <summary>Sent as it is in replies; its _messageBox stays null (the inbox is below).</summary>
		public PlayerData Player;
		/// <summary>A seeded companion's support leaders; an account's is its selected team's leader.</summary>
		public string[] SupportLeader;
		public List<MessageData> Inbox = new List<MessageData>();
		public List<Friendship> Friends = new List<Friendship>();
		public int FriendLimit;
		public int FriendExtendTimes;
		public HashSet<string> UsedGiftCodes = new HashSet<string>();
		public HashSet<DateTime> LoginDates = new HashSet<DateTime>();
		public DateTime LastTokenTime;
		public string TransferCode;
		public DateTime TransferCodeExpires;
		public DateTime LastTransferCodeTime = DateTime.MinValue;
		/// <summary>Poked points per board: "" is the default board, else the indie event's name.</summary>
		public Dictionary<string, List<Vector2>> PokeBoards = new Dictionary<string, List<Vector2>>();
		public int PokeCount;
		public int FirstPokeCount;
		int lastPieceNumber;

		public BoxData Box {
			get { return Player._box; }
		}

		public PlayerInfoData Info() {
			PlayerInfoData info = new PlayerInfoData();
			info.displayId = Player.displayId;
			info.playerName = Player.playerName;
			info.rank = Player.rank;
			info.lastTokenTime = LastTokenTime;
			info.supportLeader = SupportLeader ?? new string[] { Box.teams[Box.selectedTeam].leader.chessId };
			return info;
		}

		public Friendship FindFriend(int displayId) {
			return Friends.Find(f => f.Other.Player.displayId == displayId);
		}

		public BoxData.ChessData FindPiece(string id) {
			return Array.Find(Box.chesspieces, p => p._id == id);
		}

		public bool InTeam(string id) {
			return BoxData.isChesspieceInTeam(Box, id);
		}

		public bool IsBoxFull() {
			return Box.chesspieces.Length >= Box.space;
		}

		/// <summary>Appends a new piece at the end of the box, where the client looks for "the new piece".</summary>
		public BoxData.ChessData AddPiece(string chessId, DateTime now) {
			string id;
			do {
				id = "p" + (++lastPieceNumber);
			} while (FindPiece(id) != null);
			BoxData.ChessData piece = new BoxData.ChessData();
			piece._id = id;
			piece.chessId = chessId;
			piece.createAt = now;
			List<BoxData.ChessData> pieces = new List<BoxData.ChessData>(Box.chesspieces);
			pieces.Add(piece);
			Box.chesspieces = pieces.ToArray();
			return piece;
		}

		public void RemovePieces(List<BoxData.ChessData> removed) {
			List<BoxData.ChessData> pieces = new List<BoxData.ChessData>(Box.chesspieces);
			pieces.RemoveAll(removed.Contains);
			Box.chesspieces = pieces.ToArray();
		}

		/// <summary>As the client counts it: the stamina left at the last play plus what has come back since.</summary>
		public float Stamina(DateTime now, float recoverSeconds) {
			float recovered = (float)(now - Player.lastPlayTime).TotalSeconds / recoverSeconds;
			return Mathf.Clamp(Player.lastStamina + recovered, 0f, Player.maxStamina);
		}

		public int UnreadMessages() {
			return Inbox.FindAll(m => !m.isRead).Count;
		}
	}

	internal sealed class Friendship
	{
		public Account Other;
		public DateTime CreateAt;
		/// <summary>After being taken along as a companion the friend is not available until then.</summary>
		public DateTime CooldownUntil;
	}

	/// <summary>A mission started by playMission and not yet verified.</summary>
	internal sealed class Battle
	{
		public Account Owner;
		public string MissionType;
		public PlayerMissionData.MissionGroupData Group;
		public PlayerMissionData.MissionData Mission;
		public DungeonSeed Dungeon;
		public DungeonData Data;
		public bool Redrawn;
	}
}
