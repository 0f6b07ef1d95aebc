// Part of the game-server stand-in: the inbox (message/getMessage, readMessage, deleteMessage),
// friends and companions (friend/*) and the news (news/getNews).
using System;
using System.Collections.Generic;
using System.Linq;

namespace NomadsServer
{
	internal sealed partial class Api
	{
		object GetMessages(Account account, Form form) {
			MessageBoxReply box = new MessageBoxReply();
			box.messages = account.Inbox.ToArray();
			box.expired = Now.AddSeconds(30);
			return box;
		}

		MessageData FindMessage(Account account, Form form) {
			string id = form.Text("messageId");
			MessageData message = account.Inbox.Find(m => m._id == id);
			if (message == null) throw ApiError.BadRequest("No message " + id + ".");
			return message;
		}

		/// <summary>The first reading of a gift message gives its readParam {coin, gem, chesspieces}.</summary>
		object ReadMessage(Account account, Form form) {
			MessageData message = FindMessage(account, form);
			if (!message.isRead) {
				message.isRead = true;
				Dictionary<string, object> gift = message.readParam as Dictionary<string, object>;
				bool isGift = message.template == MessageData.MessageTemplate.Gift || message.template == MessageData.MessageTemplate.EventGift;
				if (isGift && gift != null) {
					object coin, gem, chesspieces;
					gift.TryGetValue("coin", out coin);
					gift.TryGetValue("gem", out gem);
					gift.TryGetValue("chesspieces", out chesspieces);
					Give(account, Convert.ToInt32(coin), Convert.ToInt32(gem), chesspieces as string[]);
				}
			}
			return account.Player;
		}

		object DeleteMessage(Account account, Form form) {
			account.Inbox.Remove(FindMessage(account, form));
			return GetMessages(account, form);
		}

		RelationshipData.CompanionData[] Companions(Account account) {
			return account.Friends.Select(f => new RelationshipData.CompanionData {
				player = f.Other.Info(), createAt = f.CreateAt, available = f.CooldownUntil <= Now,
			}).ToArray();
		}

		object GetFriendList(Account account, Form form) {
			FriendListReply list = new FriendListReply();
			list.friends = Companions(account);
			list.friendLimit = account.FriendLimit;
			list.extendTimes = account.FriendExtendTimes;
			list.expired = Now.AddSeconds(30);
			return list;
		}

		object DeleteFriend(Account account, Form form) {
			Friendship friend = account.FindFriend(form.Int("displayId"));
			if (friend == null) throw ApiError.Of(RelationshipPostman.ErrorCode.DeleteNotFriend, "Not a friend.");
			account.Friends.Remove(friend);
			friend.Other.Friends.RemoveAll(f => f.Other == account);
			return "";
		}

		/// <summary>Puts a RequestFriend message from the player into the target's inbox.</summary>
		object SendFriendRequest(Account account, Form form) {
			Account target = FindAccount(form.Int("displayId"));
			if (target == null) throw ApiError.Of(RelationshipPostman.ErrorCode.SendTargetNotFound, "No player has this id.");
			if (target == account) throw ApiError.Of(RelationshipPostman.ErrorCode.SendTargetIsSelf, "That is the player's own id.");
			if (account.FindFriend(target.Player.displayId) != null) throw ApiError.Of(RelationshipPostman.ErrorCode.SendAlreadyFriend, "Already friends.");
			if (target.Friends.Count >= target.FriendLimit) throw ApiError.Of(RelationshipPostman.ErrorCode.SendTargetFriendFull, "The target's friend list is full.");

			bool sent = target.Inbox.Exists(m => m.template == MessageData.MessageTemplate.RequestFriend && m.sendFrom.displayId == account.Player.displayId);
			if (!sent) {
				MessageData request = NewMessage(MessageData.MessageTemplate.RequestFriend, "Friend request from {player}",
					"{player} would like to be your friend. Friends: {num}/{max}.");
				request.sendFrom = account.Info();
				target.Inbox.Add(request);
			}
			return "";
		}

		/// <summary>Accepts a RequestFriend message: friends both ways, the request removed, a
		/// FriendResponse message to the one who asked.</summary>
		object ConfirmFriend(Account account, Form form) {
			MessageData request = FindMessage(account, form);
			Account asker = request.template == MessageData.MessageTemplate.RequestFriend ? FindAccount(request.sendFrom.displayId) : null;
			if (asker == null) throw ApiError.BadRequest("Not a friend request.");
			if (account.FindFriend(asker.Player.displayId) != null) {
				account.Inbox.Remove(request);
				throw ApiError.Of(RelationshipPostman.ErrorCode.ConfirmAlreadyFriend, "Already friends.");
			}
			if (account.Friends.Count >= account.FriendLimit) throw ApiError.Of(RelationshipPostman.ErrorCode.ConfirmPlayerFriendFull, "The friend list is full.");
			if (asker.Friends.Count >= asker.FriendLimit) throw ApiError.Of(RelationshipPostman.ErrorCode.ConfirmTargetFriendFull, "The other player's friend list is full.");

			account.Friends.Add(new Friendship { Other = asker, CreateAt = Now });
			asker.Friends.Add(new Friendship { Other = account, CreateAt = Now });
			account.Inbox.Remove(request);
			MessageData response = NewMessage(MessageData.MessageTemplate.FriendResponse, "{player} is now your friend",
				"{player} accepted your friend request.");
			response.sendFrom = account.Info();
			asker.Inbox.Add(response);
			return "";
		}

		/// <summary>The friends, and as strangers every other player who is not a friend.</summary>
		object GetCompanionCandidates(Account account, Form form) {
			CandidatesReply candidates = new CandidatesReply();
			candidates.friends = Companions(account);
			candidates.strangers = accounts.Where(a => a != account && account.FindFriend(a.Player.displayId) == null)
				.Select(a => a.Info()).ToArray();
			candidates.expired = Now.AddSeconds(20);
			return candidates;
		}

		/// <summary>The reply's key is spelt "friemdLimit", as RelationshipPostman reads it.</summary>
		object ExtendFriendSpace(Account account, Form form) {
			if (account.FriendExtendTimes >= Settings.maxFriendExtendTime)
				throw ApiError.Of(RelationshipPostman.ErrorCode.ExtendCapacityLimit, "The friend list cannot be extended any more.");
			PayGems(account, Settings.gemCostExtendFriendSpace, RelationshipPostman.ErrorCode.ExtendNotEnoughGem);
			account.FriendLimit += seed.friendExtendSpace;
			account.FriendExtendTimes++;
			return new Dictionary<string, int> {
				{ "friemdLimit", account.FriendLimit }, { "extendTimes", account.FriendExtendTimes }, { "gem", account.Player.gem },
			};
		}

		object ResetCompanionCooldown(Account account, Form form) {
			List<Friendship> waiting = account.Friends.FindAll(f => f.CooldownUntil > Now);
			if (waiting.Count == 0) throw ApiError.Of(RelationshipPostman.ErrorCode.CooldownNoNeedToReset, "Every friend is available.");
			PayGems(account, Settings.gemCostResetCooldown, RelationshipPostman.ErrorCode.CooldownNotEnoughGem);
			foreach (Friendship friend in waiting) friend.CooldownUntil = Now;
			return new Dictionary<string, int> { { "gem", account.Player.gem } };
		}

		/// <summary>The seed's news, good until the next midnight (UTC) or for the seed's newsLifetimeSeconds.</summary>
		object GetNews(Account account, Form form) {
			NewsData news = new NewsData();
			news.expired = seed.newsLifetimeSeconds > 0 ? Now.AddSeconds(seed.newsLifetimeSeconds) : Now.Date.AddDays(1);
			news.newMessages = account.UnreadMessages();
			news.loginDates = account.LoginDates.Count;
			news.news = seed.news.news;
			news.poke = seed.news.poke;
			news.indiePoke = seed.news.indiePoke;
			return news;
		}
	}
}
