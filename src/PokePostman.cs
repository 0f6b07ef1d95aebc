/*
 * Sends poke requests and keeps the latest PokeGameData for each poke name in a dictionary. Both
 * requests merge or store their results in this cache when they succeed. requestPoke also merges
 * the returned player into PlayerPostman before calling onSuccess.
 */
using System.Collections;
using System.Collections.Generic;

public class PokePostman {
	public enum ErrorCode {
		PokeNotEnoughGem = 90001,
		PokeNoIndiePokeOngoing = 90002,
		PokeOverlap = 90006,
	}

	#region singleton
	private static PokePostman mInstance;
	
	public static PokePostman instance {
		get {
			if (mInstance == null) {
				mInstance = new PokePostman();
			}
			
			return mInstance;
		}
	}
	#endregion

	/// <summary>
	/// Keys always pass through correctPokeName, so a null name and an empty name share the entry
	/// under the empty string.
	/// </summary>
	private Dictionary<string, PokeGameData> _pokeData = new Dictionary<string, PokeGameData>();

	public void requestPoke(string pokeName, int x, int y, System.Action<PokeResultData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		// The request flags isIndiePoke as "0" for a null or empty name and "1" otherwise. The
		// name itself is used only as the cache key.
		param.Add("string isIndiePoke", string.IsNullOrEmpty(pokeName) ? "0" : "1");
		param.Add("int x", x);
		param.Add("int y", y);

		APIPostman.instance.send<PokeResultData>("poke/poke", param, (response) => {
			PlayerPostman.instance.updatePlayerData(response.result.player);
			_pokeData[correctPokeName(pokeName)] = response.result.pokeGame;
			onSuccess(response.result);
		}, onFail);
	}

	public void requestPokeStatus(string pokeName, System.Action<PokeGameData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string pokeName", correctPokeName(pokeName));
		APIPostman.instance.send<PokeGameData>("poke/getPokeStatus", param, (response) => {
			_pokeData[correctPokeName(pokeName)] = response.result;
			onSuccess(response.result);
		}, onFail);
	}

	/// <summary>
	/// Returns null when no result has been stored for the name, for example before any request or
	/// after clearPokeData.
	/// </summary>
	public PokeGameData getPokeGameData(string pokeName) {
		string correctName = correctPokeName(pokeName);
		if (_pokeData.ContainsKey(correctName)) {
			return _pokeData[correctName];
		} else {
			return null;
		}
	}

	public void clearPokeData() {
		_pokeData.Clear();
	}

	~PokePostman() {
		_pokeData.Clear();
	}
	
	//////////////////////////////////////////////////////////////////////////
	#region helper function

	private string correctPokeName(string pokeName) {
		// Maps null to the empty string, because Dictionary does not accept a null key.
		return string.IsNullOrEmpty(pokeName) ? string.Empty : pokeName;
	}
	//////////////////////////////////////////////////////////////////////////
	#endregion
}
