/*
 * Adapter for the poke page: page and back hooks, a poke request with success and fail callbacks,
 * error handling, and the last poked data.
 */
using System;

public interface IPokeAdapter
{
	void pageReady();

	void onClickBackButton();
	void requestPoke(Action<PokeResultData> onSuccess, APIPostman.OnFail onFail);
	void handlePokeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage);
	ChessmanData getLastPokedChessmanData();
	void didPoke();
}
