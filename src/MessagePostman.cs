/*
 * Serves the player's message box, which is kept on PlayerPostman's player data rather than in
 * this class. getMessageData fetches from the server only when no box is cached or the cached one
 * reports itself expired, and otherwise answers at once from the cache. deleteMessage replaces the
 * cached box with the server's copy, while forceRefreshMessageData only stamps the cached box's
 * expiry with the current time. firstReadMessage merges the returned player data through
 * PlayerPostman.updatePlayerData instead of touching the box directly.
 */
using System.Collections;

public class MessagePostman {
	#region singleton
	private static MessagePostman mInstance;

	public static MessagePostman instance {
		get {
			if (mInstance == null) {
				mInstance = new MessagePostman();
			}

			return mInstance;
		}
	}
	#endregion
	
	/// <summary>
	/// Requires PlayerPostman to already hold player data, because only the message box is
	/// null-checked. The lambda writes the new box through PlayerPostman.instance, then reads it
	/// back through the captured local. updatePlayerData merges into the existing PlayerData object
	/// instead of replacing it, so both references normally reach the same object.
	/// </summary>
	public void getMessageData(System.Action<MessageBoxData> onSuccess, APIPostman.OnFail onFail) {
		PlayerData playerData = PlayerPostman.instance.playerData;
		if (playerData._messageBox == null || playerData._messageBox.isExpired()) {
			Hashtable param = new Hashtable();
			APIPostman.instance.send<MessageBoxData>("message/getMessage", param, (response) => {
				PlayerPostman.instance.playerData._messageBox = response.result;
				onSuccess (playerData._messageBox);
			}, onFail);
		} else {
			onSuccess (playerData._messageBox);
		}
	}
	
	/// <summary>
	/// Does nothing when no box is cached. Otherwise the cached box is marked with the current time
	/// from Authentication as its expiry, for isExpired to judge on the next getMessageData.
	/// </summary>
	public void forceRefreshMessageData() {
		if (PlayerPostman.instance.playerData._messageBox != null) {
			PlayerPostman.instance.playerData._messageBox.expired = Authentication.instance.getNow();
		}
	}
	
	public void firstReadMessage(MessageData message, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		// Parameter keys carry their type before the name, as "string messageId", matching every
		// other request built for APIPostman.send.
		param.Add("string messageId", message._id);
		APIPostman.instance.send<PlayerData>("message/readMessage", param, (response) => {
			PlayerPostman.instance.updatePlayerData(response.result);
			onSuccess();
		}, onFail);
	}
	
	public void deleteMessage(string messageId, System.Action<MessageBoxData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string messageId", messageId);
		APIPostman.instance.send<MessageBoxData>("message/deleteMessage", param, (response) => {
			PlayerPostman.instance.playerData._messageBox = response.result;
			onSuccess(PlayerPostman.instance.playerData._messageBox);
		}, onFail);
	}
	
	/// <summary>
	/// Counts only the cached box. It returns 0 when no box or message array has been loaded, so
	/// the result can be stale until getMessageData refreshes it.
	/// </summary>
	public int getUnraedMessageCount() {
		PlayerData playerData = PlayerPostman.instance.playerData;
		if (playerData._messageBox != null && playerData._messageBox.messages != null) {
			int unReadCount = 0;
			for (int i = 0; i < playerData._messageBox.messages.Length; i++) {
				if (playerData._messageBox.messages[i].isRead == false) {
					unReadCount += 1;
				}
			}
			return unReadCount;
		} else {
			return 0;
		}
	}

	~MessagePostman() {
	}
}
