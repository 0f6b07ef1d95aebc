/*
 * Caches the friend list and the companion candidates, and sends the friend requests. The two
 * getters fetch only when their refresh check says so and otherwise answer from the cache.
 * Deleting or confirming a friend stamps the friend list's expiry with the current time. Resetting
 * the companion cooldown does the same to the candidates. Extending friend space and resetting the
 * cooldown copy numbers from a string-to-int response into the cached relationship data and the
 * player's gem count.
 */
using System.Collections;
using System.Collections.Generic;

public class RelationshipPostman {
	public enum ErrorCode {
		// 解除好友 60203
		DeleteNotFriend = 60203,

		// 送出好友邀請 60302 ~ 60305
		SendTargetNotFound = 60302,
		SendTargetIsSelf = 60303,
		SendTargetFriendFull = 60304,
		SendAlreadyFriend = 60305,

		// 確認好友邀請 60405 ~ 60407
		ConfirmTargetFriendFull = 60405,
		ConfirmAlreadyFriend = 60406,
		ConfirmPlayerFriendFull = 60407,

		// 好友上限擴充
		ExtendNotEnoughGem = 60601,
		ExtendCapacityLimit = 60602,

		// 冷卻CD
		CooldownNotEnoughGem = 60701,
		CooldownNoNeedToReset = 60702,
	}

	#region singleton
	private static RelationshipPostman mInstance;

	public static RelationshipPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new RelationshipPostman();
			}

			return mInstance;
		}
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region member variables
	private RelationshipData relationshipData;
	private RelationshipData.CompanionCandidates companionCandidates;
	//////////////////////////////////////////////////////////////////////////
	#endregion
	
	public RelationshipData getRelationshipData() {
		return relationshipData;
	}
	
	public RelationshipData.CompanionCandidates getCompanionData() {
		return companionCandidates;
	}
	
	public void getFriendList(System.Action<RelationshipData> onSuccess, APIPostman.OnFail onFail) {
		// Returns synchronously from the cache when no refresh is needed, so onSuccess can run
		// before this method returns.
		if (shouldRefershFriendList()) {
			Hashtable param = new Hashtable();
			APIPostman.instance.send<RelationshipData>("friend/getFriendList", param, (response) => {
				relationshipData = response.result;
				onSuccess(relationshipData);
			}, onFail);
		} else {
			onSuccess(relationshipData);
		}
	}



	/// <summary>
	/// Only the friend list's expiry changes here. The cached friends array still includes the
	/// removed friend until the next fetch.
	/// </summary>
	public void deleteFriend(int displayId, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("int displayId", displayId);
		
		APIPostman.instance.send<string>("friend/deleteFriend", param, (response) => {
			if (relationshipData != null) {
				relationshipData.expired = Authentication.instance.getNow();
			}
			onSuccess();
		}, onFail);
	}
	
	/// <summary>
	/// Leaves the cached friend list alone, since sending a request does not change it.
	/// </summary>
	public void sendFriendRequest(int displayId, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("int displayId", displayId);
		
		APIPostman.instance.send<string>("friend/sendFriendRequest", param, (response) => {
			onSuccess();
		}, onFail);
	}
	
	public void confirmFriendRequest(string messageId, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string messageId", messageId);
		
		APIPostman.instance.send<string>("friend/confirmFriend", param, (response) => {
			if (relationshipData != null) {
				relationshipData.expired = Authentication.instance.getNow();
			}
			onSuccess();
		}, onFail);
	}

	public void getCompanionCandidates(System.Action<RelationshipData.CompanionCandidates> onSuccess, APIPostman.OnFail onFail) {
		if (shouldRefreshCompanionCandidates()) {
			Hashtable param = new Hashtable();
			APIPostman.instance.send<RelationshipData.CompanionCandidates>("friend/getCompanionCandidates", param, (response) => {
				companionCandidates = response.result;
				onSuccess(companionCandidates);
			}, onFail);
		} else {
			onSuccess(companionCandidates);
		}
	}

	/// <summary>
	/// The response must carry the keys "friemdLimit", "extendTimes" and "gem" used below, because
	/// Dictionary's indexer throws when a key is missing. onSuccess may be null.
	/// </summary>
	public void requestExtendFriendSpace(System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		APIPostman.instance.send<Dictionary<string, int>>("friend/extendSpace", param, (response) => {
			Dictionary<string, int> result = response.result;
			if (relationshipData != null) {
				relationshipData.friendLimit = result["friemdLimit"];
				relationshipData.extendTimes = result["extendTimes"];
			}

			if (PlayerPostman.instance.playerData != null) {
				PlayerPostman.instance.playerData.gem = result["gem"];
			}

			if (onSuccess != null) {
				onSuccess();
			}
		}, onFail);
	}

	/// <summary>
	/// Marks the candidates with the current time as expiry before updating gems, so the next
	/// getCompanionCandidates call can refetch them with the reset cooldown.
	/// </summary>
	public void requestResetFriendCooldown(System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		APIPostman.instance.send<Dictionary<string, int>>("friend/resetCompanionCooldown", param, (response) => {
			if (companionCandidates != null) {
				companionCandidates.expired = Authentication.instance.getNow();
			}
			
			Dictionary<string, int> result = response.result;
			if (PlayerPostman.instance.playerData != null) {
				PlayerPostman.instance.playerData.gem = result["gem"];
			}

			if (onSuccess != null) {
				onSuccess();
			}
		}, onFail);		
	}

	~RelationshipPostman() {
		clearData();
	}
	
	//////////////////////////////////////////////////////////////////////////
	#region helper function
	private bool shouldRefershFriendList() {
		// A missing or empty friends array always triggers a refetch. A player with no friends
		// therefore sends a request on every getFriendList call.
		if (relationshipData == null || relationshipData.friends == null || relationshipData.friends.Length == 0) {
			return true;
		}

		// Only the first friend is checked. A displayId of zero or less there is taken as
		// incomplete data and forces a refetch, whatever the expiry says.
		if (relationshipData.friends[0].player.displayId <= 0) {
			return true;
		}
		
		return relationshipData.isExpired();
	}
	
	/// <summary>
	/// Missing candidates are fetched. Otherwise the decision is left to the cached object's
	/// isExpired.
	/// </summary>
	private bool shouldRefreshCompanionCandidates() {
		if (companionCandidates == null) {
			return true;
		}
		
		return companionCandidates.isExpired();
	}
	
	private void clearData() {
		relationshipData = null;
		companionCandidates = null;
	}
	//////////////////////////////////////////////////////////////////////////
	#endregion
}
