// Part of the game-server stand-in: the player's box and purse (extendBox, rechargeStamina, gift
// codes, chess/sell, smelt/smelt, smelt/specialSmelt, store/googleplay/validate) and teams
// (team/changeSelectedTeam, team/editTeam). Each reply is the whole player (or box) after the change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		object ExtendBox(Account account, Form form) {
			BoxData box = account.Box;
			if (box.extendTimes >= Settings.maxBoxExtendTime)
				throw ApiError.Of(PlayerPostman.ErrorCode.ExtendBoxCapacityLimit, "The box cannot be extended any more.");
			PayGems(account, Settings.gemCostBox, PlayerPostman.ErrorCode.ExtendBoxNotEnoughGem);
			box.space += seed.boxExtendSpace;
			box.extendTimes++;
			return account.Player;
		}

		object RechargeStamina(Account account, Form form) {
			if (account.Stamina(Now, Settings.staminaRecoverSeconds) >= account.Player.maxStamina)
				throw ApiError.Of(PlayerPostman.ErrorCode.StaminaNoNeedToRecharge, "Stamina is full.");
			PayGems(account, Settings.gemCostRecharge, PlayerPostman.ErrorCode.StaminaNotEnoughGem);
			account.Player.lastStamina = account.Player.maxStamina;
			account.Player.lastPlayTime = Now;
			return account.Player;
		}

		GiftCode FindGiftCode(Account account, Form form, out string code) {
			code = form.Text("giftCode").Trim().ToUpperInvariant();
			GiftCode gift;
			if (!seed.giftCodes.TryGetValue(code, out gift))
				throw ApiError.Of(PlayerPostman.ErrorCode.CheckCodeNotFound, "No such gift code.");
			if (gift.expires <= Now)
				throw ApiError.Of(PlayerPostman.ErrorCode.CheckCodeExpire, "The gift code has expired.");
			if (account.UsedGiftCodes.Contains(code))
				throw ApiError.Of(PlayerPostman.ErrorCode.CheckCodeUsed, "The gift code was used already.");
			return gift;
		}

		object CheckGiftCode(Account account, Form form) {
			string code;
			GiftCode gift = FindGiftCode(account, form, out code);
			RewardData reward = new RewardData();
			reward.coin = gift.coin;
			reward.gem = gift.gem;
			reward.chesspieces = gift.chesspieces ?? new string[0];
			return reward;
		}

		object UseGiftCode(Account account, Form form) {
			string code;
			GiftCode gift = FindGiftCode(account, form, out code);
			Give(account, gift.coin, gift.gem, gift.chesspieces);
			account.UsedGiftCodes.Add(code);
			return account.Player;
		}

		object Sell(Account account, Form form) {
			string[] ids = form.List("sellList");
			if (ids.Length < 1 || ids.Length > 10) throw ApiError.BadRequest("Sell 1 to 10 pieces.");
			List<BoxData.ChessData> pieces = Pieces(account, ids, false);
			account.Player.coin += pieces.Sum(p => ChessmanOf(p.chessId).sell);
			account.RemovePieces(pieces);
			return account.Player;
		}

		/// <summary>Five pieces for a cost of Σ ceil(sell·rarity·smeltCostFactor), as PageSmelt counts
		/// it; the new piece is the first of seed.smeltResults rarer than the five on average.</summary>
		object Smelt(Account account, Form form) {
			string[] ids = form.List("smeltList");
			if (ids.Length != 5) throw ApiError.BadRequest("Smelting takes five pieces.");
			List<BoxData.ChessData> pieces = Pieces(account, ids, false);
			List<ChessmanData> materials = pieces.ConvertAll(p => ChessmanOf(p.chessId));
			int cost = materials.Sum(m => Mathf.CeilToInt(m.sell * m.rarity * Settings.smeltCostFactor));
			if (account.Player.coin < cost) throw ApiError.Of(ServerCode.NotEnoughCoin, "Not enough coins.");

			double rarity = materials.Average(m => m.rarity);
			string result = seed.smeltResults.FirstOrDefault(id => ChessmanOf(id).rarity > rarity) ?? seed.smeltResults.Last();
			account.Player.coin -= cost;
			account.RemovePieces(pieces);
			account.AddPiece(result, Now);
			return account.Player;
		}

		/// <summary>A recipe of the smelt guide: one piece per material, in the recipe's order (team
		/// members are refused; favourites are not, as PageSpecialSmelt does not leave them out).</summary>
		object SpecialSmelt(Account account, Form form) {
			string targetId = form.Text("targetId");
			SpecialSmeltData recipe = Array.Find(seed.smeltGuide, r => r.targetId == targetId);
			if (recipe == null) throw ApiError.BadRequest("No recipe makes " + targetId + ".");
			string[] ids = form.List("smeltList");
			if (ids.Length != recipe.material.Length) throw ApiError.BadRequest("The recipe takes " + recipe.material.Length + " pieces.");
			List<BoxData.ChessData> pieces = Pieces(account, ids, true);
			for (int i = 0; i < pieces.Count; i++) {
				if (ChessmanData.getChessId(pieces[i].chessId) != ChessmanData.getChessId(recipe.material[i]))
					throw ApiError.Of(ServerCode.PieceNotUsable, "Piece " + ids[i] + " is not " + recipe.material[i] + ".");
			}
			if (account.Player.coin < recipe.cost) throw ApiError.Of(ServerCode.NotEnoughCoin, "Not enough coins.");
			account.Player.coin -= recipe.cost;
			account.RemovePieces(pieces);
			account.AddPiece(recipe.targetId, Now);
			return account.Player;
		}

		BoxData.TeamData Team(Account account, Form form, out int index) {
			index = form.Int("teamIndex");
			if (index < 0 || index >= account.Box.teams.Length) throw ApiError.BadRequest("No team " + index + ".");
			return account.Box.teams[index];
		}

		object ChangeSelectedTeam(Account account, Form form) {
			int index;
			Team(account, form, out index);
			account.Box.selectedTeam = index;
			return "";
		}

		/// <summary>A leader and twenty members from the box, within each piece's limit per team and rank.</summary>
		object EditTeam(Account account, Form form) {
			int index;
			Team(account, form, out index);
			BoxData.ChessData leader = account.FindPiece(form.Text("leader"));
			if (leader == null || ChessmanOf(leader.chessId).type != Chessman.ChessmanType.Leader)
				throw ApiError.BadRequest("The leader is not a leader piece of the box.");
			string[] ids = form.List("member");
			if (ids.Length != 20) throw ApiError.BadRequest("A team has 20 members.");
			List<BoxData.ChessData> members = new List<BoxData.ChessData>();
			foreach (string id in ids) {
				BoxData.ChessData piece = account.FindPiece(id);
				if (piece == null || members.Contains(piece)) throw ApiError.BadRequest("Member " + id + " is missing or repeated.");
				ChessmanData data = ChessmanOf(piece.chessId);
				if (data.type == Chessman.ChessmanType.Leader || data.rankLimit > account.Player.rank)
					throw ApiError.BadRequest("Member " + id + " cannot be in a team.");
				members.Add(piece);
			}
			foreach (IGrouping<string, BoxData.ChessData> same in members.GroupBy(p => ChessmanData.getChessId(p.chessId))) {
				if (same.Count() > ChessmanOf(same.Key).limit) throw ApiError.BadRequest("Too many " + same.Key + " in the team.");
			}
			BoxData.TeamData team = new BoxData.TeamData();
			team.leader = leader;
			team.member = members.ToArray();
			account.Box.teams[index] = team;
			return account.Box;
		}

		/// <summary>A purchase of one of seed.products in the app's package gives its gems once; an
		/// order validated before answers 120204, which the client takes as valid. No Google key is
		/// held here, so the signature is not checked by key: the receipt (originalJson) must name the
		/// order, package, product and payload sent, else the signature counts as failed.</summary>
		object ValidateGooglePlay(Account account, Form form) {
			if (form.Text("packageName") != seed.packageName)
				throw ApiError.Of(StorePostman.ErrorCode.ValidateGooglePackageName, "Not this app's package.");
			int gems;
			if (!seed.products.TryGetValue(form.Text("productId"), out gems))
				throw ApiError.Of(StorePostman.ErrorCode.ValidateGoogleIncorrectPID, "No such product.");
			Dictionary<string, object> receipt = null;
			try {
				receipt = Json.Read<Dictionary<string, object>>(form.Text("originalJson"));
			} catch (Exception) { }
			string[] fields = { "orderId", "packageName", "productId", "developerPayload" };
			if (receipt == null || form.Text("signature").Length == 0 || !fields.All(f => receipt.ContainsKey(f) && receipt[f] as string == form.Text(f)))
				throw ApiError.Of(StorePostman.ErrorCode.ValidateGoogleSignatureFail, "The receipt does not match the purchase.");
			if (!validatedOrders.Add(form.Text("orderId")))
				throw ApiError.Of(StorePostman.ErrorCode.ValidateGoogleReceiptUsed, "The receipt was used already.");
			account.Player.gem += gems;
			return new Dictionary<string, int> { { "gem", account.Player.gem } };
		}
	}
}
