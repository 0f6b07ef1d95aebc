/*
 * Owns the single PlayerData object that other postmen read and merge into. It also checks player
 * names and sends the player-level requests: name, box extension, stamina recharge, gift codes and
 * the full data load. Most responses flow through updatePlayerData, which adopts the first
 * PlayerData it receives and merges later ones into it. updatePlayerData also saves the display id
 * to PlayerPrefs, passing the key through DCIo.toPrivacy and the value through DCIo.encrypt.
 */
using System.Collections;
using System.Text.RegularExpressions;

public class PlayerPostman {
	public enum ErrorCode {
		StaminaNotEnoughGem = 10401,
		StaminaNoNeedToRecharge = 10402,
		ExtendBoxCapacityLimit = 10501,
		ExtendBoxNotEnoughGem = 10502,

		CheckCodeNotFound = 130101,
		CheckCodeExpire = 130102,
		CheckCodeUsed = 130103,
	}

	#region singleton
	private static PlayerPostman mInstance;

	public static PlayerPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new PlayerPostman();
			}

			return mInstance;
		}
	}

	private PlayerData _playerData;
	#endregion

	/// <summary>
	/// Trim runs before the newline removal, so "A\nB " becomes "AB". Input made only of whitespace
	/// and newlines trims to empty and gets the localized default name instead. A null argument is
	/// not handled.
	/// </summary>
	public string correctPlayerName(string playerName) {
		playerName = playerName.Trim();
		playerName = playerName.Replace("\n", string.Empty);
		if (string.IsNullOrEmpty(playerName)) {
			playerName = DCLocalization.instance.Get("default_player_name");
		}
		
		return playerName;
	}

	public bool validatePlayerName(string playerName) {
		// Rejects any name that contains a backslash, a forward slash, "[" or "]". Everything else
		// passes, including an empty string.
		Match match = Regex.Match(playerName, @"[\\\/\[\]]+");
		if (match.Success) {
			return false;
		} else {
			return true;
		}
	}
	

	/// <summary>
	/// Stores the name returned by the server, not the argument, so any change the server makes to
	/// the name is what the client keeps.
	/// </summary>
	public void setPlayerName(string playerName, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string playerName", playerName);
		APIPostman.instance.send<string>("setPlayerName", param, (response) => {
			savePlayerName(response.result);
			onSuccess();
		}, onFail);
	}
	
	public int getDisplayId() {
		return _playerData.displayId;
	}

	public void requestExtendBox(System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		APIPostman.instance.send<PlayerData>("extendBox", param, (response) => {
			updatePlayerData(response.result);
			if (onSuccess != null) {
				onSuccess();
			}
		}, onFail);
	}
	
	public void requestRechargeStamina(System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		APIPostman.instance.send<PlayerData>("rechargeStamina", param, (response) => {
			updatePlayerData(response.result);
			if (onSuccess != null) {
				onSuccess();
			}
		}, onFail);
	}

	/// <summary>
	/// Chains requests in order: it merges player data, installs mission data, then loads the
	/// friend list. onSuccess runs only after the friend list step, and the same onFail is handed
	/// to both requests. RelationshipPostman may answer the friend list from its cache without
	/// sending a request.
	/// </summary>
	public void getPlayerFullData(System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		APIPostman.instance.send<PlayerAndMissionData>("getPlayerData", param, (response) => {
			updatePlayerData(response.result.player);
			MissionPostman.instance.updatePlayerMissionData(response.result.missionData);
			RelationshipPostman.instance.getFriendList((res) => {
				onSuccess();
			}, onFail);
		}, onFail);
	}


	public PlayerData playerData {
		get {
			return _playerData;
		}
	}
	
	public void checkGiftCode(string giftCode, System.Action<RewardData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string giftCode", giftCode);
		APIPostman.instance.send<RewardData>("key/checkGiftCode", param, (response) => {
			if (onSuccess != null) {
				onSuccess(response.result);
			}
		}, onFail);
	}
	
	public void useGiftCode(string giftCode, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string giftCode", giftCode);
		APIPostman.instance.send<PlayerData>("key/useGiftCode", param, (response) => {
			updatePlayerData(response.result);
			if (onSuccess != null) {
				onSuccess();
			}
		}, onFail);
	}

	/// <summary>
	/// A null response is ignored. Merging through update keeps the existing object, so references
	/// held elsewhere, such as the one MessagePostman captures, keep seeing current values.
	/// </summary>
	public void updatePlayerData(PlayerData data) {
		if (data == null) {
			return;
		}

		if (_playerData == null) {
			_playerData = data;
		} else {
			_playerData.update(data);
		}
		
		saveDisplayId(_playerData.getDisplayId());
	}

	private void savePlayerName(string playerName) {
		if (_playerData != null) {
			_playerData.playerName = playerName;
		}
	}

	/// <summary>
	/// The display id is stored as a string, taken from PlayerData.getDisplayId rather than the int
	/// displayId field that the public getter returns.
	/// </summary>
	private void saveDisplayId(string displayId) {
		DCIo io = DCIo.instance;
		UnityEngine.PlayerPrefs.SetString(io.toPrivacy("display id"), io.encrypt(displayId));
	}
}
