// Part of the game-server stand-in: the server's state (accounts, tokens, battles) built from the
// seed, the table of request paths, and the helpers the requests share. The requests themselves are
// in the Api*.cs files, one area each; every one applies its effect to this state and returns the
// reply's result, or throws ApiError when it cannot be met.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

		readonly Seed seed;
		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<string, Account> accountsByKey = new Dictionary<string, Account>();
		readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		readonly Dictionary<string, Battle> battles = new Dictionary<string, Battle>();
		/// <summary>Google Play orders whose gems were given.</summary>
		readonly HashSet<string> validatedOrders = new HashSet<string>();
		int nextDisplayId = 100001;
		int messageCount;
		int battleCount;

		/// <summary>Request path (without the leading '/') -> handler.</summary>
		public readonly Dictionary<string, Func<Form, object>> Routes;

		sealed class Session
		{
			public Account Account;
			public DateTime Expires;
		}

		public Api(Seed seed) {
			this.seed = seed;
			foreach (PlayerInfoData companion in seed.companions) {
				Account account = new Account();
				account.Player = new PlayerData();
				account.Player.displayId = companion.displayId;
				account.Player.playerName = companion.playerName;
				account.Player.rank = companion.rank;
				account.SupportLeader = companion.supportLeader;
				account.LastTokenTime = Now;
				account.FriendLimit = seed.friendLimit;
				accounts.Add(account);
			}
			chessmanPayload = Encrypt(typeof(ChessPostman), Json.Write(new ChessmanVersionData { version = seed.chessmanVersion, dictionary = seed.chessmen }));
			stringPayload = Encrypt(typeof(DownloadPostman), Json.Write(new StringVersionData { version = seed.stringVersion, dictionary = seed.strings }));
			smeltPayload = Encrypt(typeof(DownloadPostman), Json.Write(new SmeltVersionData { version = seed.smeltVersion, result = seed.smeltGuide }));

			Routes = new Dictionary<string, Func<Form, object>> {
				{ "checkServerConfig", CheckServerConfig },
				{ "requestToken", RequestToken },
				{ "createAccount", CreateAccount },
				{ "requestTransfer", RequestTransfer },
				{ "requestSendTransferCode", SignedIn(RequestSendTransferCode) },
				{ "getPlayerData", SignedIn(GetPlayerData) },
				{ "setPlayerName", SignedIn(SetPlayerName) },
				{ "extendBox", SignedIn(ExtendBox) },
				{ "rechargeStamina", SignedIn(RechargeStamina) },
				{ "key/checkGiftCode", SignedIn(CheckGiftCode) },
				{ "key/useGiftCode", SignedIn(UseGiftCode) },
				{ "chess/getInfo", SignedIn(GetChessmanDictionary) },
				{ "download/string", SignedIn(GetStringDictionary) },
				{ "smelt/getGuide", SignedIn(GetSmeltGuide) },
				{ "chess/sell", SignedIn(Sell) },
				{ "smelt/smelt", SignedIn(Smelt) },
				{ "smelt/specialSmelt", SignedIn(SpecialSmelt) },
				{ "team/changeSelectedTeam", SignedIn(ChangeSelectedTeam) },
				{ "team/editTeam", SignedIn(EditTeam) },
				{ "mission/getMissionData", SignedIn(GetMissionData) },
				{ "mission/playMission", SignedIn(PlayMission) },
				{ "mission/verifyResult", SignedIn(VerifyResult) },
				{ "mission/battleRedraw", SignedIn(BattleRedraw) },
				{ "message/getMessage", SignedIn(GetMessages) },
				{ "message/readMessage", SignedIn(ReadMessage) },
				{ "message/deleteMessage", SignedIn(DeleteMessage) },
				{ "friend/getFriendList", SignedIn(GetFriendList) },
				{ "friend/deleteFriend", SignedIn(DeleteFriend) },
				{ "friend/sendFriendRequest", SignedIn(SendFriendRequest) },
				{ "friend/confirmFriend", SignedIn(ConfirmFriend) },
				{ "friend/getCompanionCandidates", SignedIn(GetCompanionCandidates) },
				{ "friend/extendSpace", SignedIn(ExtendFriendSpace) },
				{ "friend/resetCompanionCooldown", SignedIn(ResetCompanionCooldown) },
				{ "player/finishTutorial", SignedIn(FinishTutorial) },
				{ "player/setFirstLeader", SignedIn(SetFirstLeader) },
				{ "player/tryFirstPoke", SignedIn(TryFirstPoke) },
				{ "player/keepFirstPoke", SignedIn(KeepFirstPoke) },
				{ "news/getNews", SignedIn(GetNews) },
				{ "poke/poke", SignedIn(Poke) },
				{ "poke/getPokeStatus", SignedIn(GetPokeStatus) },
				{ "store/googleplay/validate", SignedIn(ValidateGooglePlay) },
			};
		}

		static DateTime Now {
			get { return DateTime.UtcNow; }
		}

		ServerSettingData Settings {
			get { return seed.settings; }
		}

		/// <summary>A request that carries the token APIPostman adds: a missing, unknown or expired
		/// token gets TokenExpired, on which the client asks for a new token and sends again once.</summary>
		Func<Form, object> SignedIn(Func<Account, Form, object> handler) {
			return form => {
				string token = form.Optional("token");
				Session session;
				if (token == null || !sessions.TryGetValue(token, out session) || session.Expires <= Now) {
					if (token != null) sessions.Remove(token);
					throw new ApiError(ServerConnection.ErrorCode.TokenExpired, "", "The token is missing or has expired.");
				}
				return handler(session.Account, form);
			};
		}

		string IssueToken(Account account) {
			string token = Guid.NewGuid().ToString("N");
			sessions[token] = new Session { Account = account, Expires = Now + TokenLifetime };
			account.LastTokenTime = Now;
			account.LoginDates.Add(Now.Date);
			return token;
		}

		Account FindAccount(int displayId) {
			return accounts.Find(a => a.Player.displayId == displayId);
		}

		ChessmanData ChessmanOf(string chessId) {
			ChessmanData data;
			if (!seed.chessmen.TryGetValue(ChessmanData.getChessId(chessId), out data))
				throw ApiError.BadRequest("No chessman " + chessId + ".");
			return data;
		}

		MessageData NewMessage(MessageData.MessageTemplate template, string subject, string text) {
			MessageData message = new MessageData();
			message._id = "m" + (++messageCount);
			message.template = template;
			message.createAt = Now;
			message.subject = subject;
			message.message = text;
			return message;
		}

		/// <summary>Coins, gems and pieces of a gift, a reward or a message.</summary>
		void Give(Account account, int coin, int gem, string[] chesspieces) {
			account.Player.coin += coin;
			account.Player.gem += gem;
			if (chesspieces != null) {
				foreach (string chessId in chesspieces) account.AddPiece(chessId, Now);
			}
		}

		static void PayGems(Account account, int cost, Enum notEnough) {
			if (account.Player.gem < cost) throw ApiError.Of(notEnough, "Not enough gems.");
			account.Player.gem -= cost;
		}

		/// <summary>The pieces named by _id, each once, present in the box; in a team or a favourite
		/// only where allowed.</summary>
		List<BoxData.ChessData> Pieces(Account account, string[] ids, bool allowFavorite) {
			List<BoxData.ChessData> pieces = new List<BoxData.ChessData>();
			foreach (string id in ids) {
				BoxData.ChessData piece = account.FindPiece(id);
				if (piece == null || pieces.Contains(piece) || account.InTeam(id) || (piece.favorite && !allowFavorite))
					throw ApiError.Of(ServerCode.PieceNotUsable, "Piece " + id + " is missing, repeated, in a team or a favourite.");
				pieces.Add(piece);
			}
			return pieces;
		}

		/// <summary>Base64 of AES (CryptoAES) with the SCHEME_KEY and SCHEME_IV constants the
		/// client's postman holds, as ChessPostman.decrypt and DownloadPostman.decrypt undo it.</summary>
		static string Encrypt(Type postman, string json) {
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
			string key = (string)postman.GetField("SCHEME_KEY", flags).GetRawConstantValue();
			string iv = (string)postman.GetField("SCHEME_IV", flags).GetRawConstantValue();
			return Convert.ToBase64String(new CryptoAES(key, iv).encrypt(Encoding.UTF8.GetBytes(json)));
		}
	}
}
