// Part of the game-server stand-in: the poke boards (poke/poke, poke/getPokeStatus). A board has
// 25 holes; once all are poked the next poke is the free bonus one, after which the board starts
// again empty. The pieces found are seed.pokePieces in turn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		const int HolesPerBoard = 25;

		List<Vector2> Board(Account account, string pokeName) {
			List<Vector2> board;
			if (!account.PokeBoards.TryGetValue(pokeName, out board)) {
				board = new List<Vector2>();
				account.PokeBoards[pokeName] = board;
			}
			return board;
		}

		PokeGameData PokeGame(Account account, string pokeName) {
			PokeGameData game = new PokeGameData();
			game.pokeName = pokeName;
			game.points = Board(account, pokeName).ToArray();
			game.finished = game.points.Length == HolesPerBoard;
			return game;
		}

		object GetPokeStatus(Account account, Form form) {
			return PokeGame(account, form.Text("pokeName"));
		}

		/// <summary>"isIndiePoke" 1 pokes the board of the indie event running now (news.indiePoke).</summary>
		object Poke(Account account, Form form) {
			string pokeName = "";
			if (form.Text("isIndiePoke") == "1") {
				NewsData.PokeInfoData running = Array.Find(seed.news.indiePoke, p => p.startDate <= Now && Now < p.endDate);
				if (running == null) throw ApiError.Of(PokePostman.ErrorCode.PokeNoIndiePokeOngoing, "No indie poke is running.");
				pokeName = running.eventName;
			}
			Vector2 point = new Vector2(form.Int("x"), form.Int("y"));
			List<Vector2> board = Board(account, pokeName);
			if (account.IsBoxFull()) throw ApiError.Of(ServerCode.BoxFull, "The box is full.");

			if (board.Count == HolesPerBoard) {
				board.Clear();
			} else {
				if (board.Contains(point)) throw ApiError.Of(PokePostman.ErrorCode.PokeOverlap, "That hole is poked already.");
				PayGems(account, Settings.pokeCost, PokePostman.ErrorCode.PokeNotEnoughGem);
				board.Add(point);
			}
			account.AddPiece(seed.pokePieces[account.PokeCount++ % seed.pokePieces.Length], Now);

			PokeResultData result = new PokeResultData();
			result.player = account.Player;
			result.pokeGame = PokeGame(account, pokeName);
			return result;
		}
	}
}
