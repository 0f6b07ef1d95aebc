/*
 * Runs a lobby page where the player picks a hole on a grid to spend gems and reveal a chess
 * piece. On enter it reads an optional adapter and an optional indie event descriptor from the
 * page parameters. It then uses cached board data from PokePostman or requests it, and yields
 * every frame until a status reply or a cancel moves connectionState off Connecting. A hole click
 * goes through a gem check and a confirmation into requestPoke; on success pokeAnimation plays the
 * chest reveal, then the board is redrawn or control returns to the adapter. A set adapter takes
 * over the poke request, its errors and back navigation.
 */
using UnityEngine;

public class PagePoke : LobbyPage {
	/// <summary>
	/// Connecting holds enter() in its wait loop, OK lets it show the title bar and slide the page
	/// in, and Canceled ends enter() without showing the page.
	/// </summary>
	private enum ConnectionState {
		Connecting,
		OK,
		Canceled,
	}

	public GameObject chestLightPrefab;
	public GameObject chestPrefab;
	public UISprite pokeBackground;
	public UISprite bonusPokeBackground;
	public UIButton nextTimeButton;
	public UIButton bonusButton;
	/// <summary>
	/// Cells of the main board, matched to server points by their point field; pokeLayout resets
	/// and rewires every entry.
	/// </summary>
	public PokeHole[] holds;
	/// <summary>
	/// Cells of the bonus board; their clicks go to onClickBonusHold, which requests a poke with no
	/// gem check or confirmation.
	/// </summary>
	public PokeHole[] bonusHolds;
	/// <summary>
	/// Null for the default poke, or the indie event name; it is the key for every PokePostman
	/// lookup and request.
	/// </summary>
	string pokeName;
	/// <summary>
	/// Selects the atlas folder, so 2 gives "Atlas/Poke/2/poke atlas".
	/// </summary>
	int backgroundAtlasNumber = 0;
	ConnectionState connectionState = ConnectionState.Connecting;
	/// <summary>
	/// Set by the click handlers before requestPoke, which reads its coordinates; pokeAnimation
	/// later parents the reveal objects under it.
	/// </summary>
	PokeHole _holeToPoke;
	IPokeAdapter adapter;

	// basic interface
	public override string getPageName() { return "poke"; }
	public override bool canChangeToNews() { return false; }
	public override LobbyBottomFrame.TabNames tabName() { return LobbyBottomFrame.TabNames.Chesspieces; }
	public override bool isTabEnabled() { return true; }
	public override bool isTabHidden() { return false; }

	// page transition logic
	public override System.Collections.IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		// Set first so that status callbacks fired during this enter already see the adapter.
		setAdapter(param.getParam("adapter") as IPokeAdapter);

		var l10n = DCLocalization.instance;
		var indiePokeInfo = param.getParam("indie") as NewsData.PokeInfoData;

		string titleText = null;
		if (indiePokeInfo != null) {
			pokeName = indiePokeInfo.eventName;

			// Only a warning; the page goes on with the empty name as its key.
			if (string.IsNullOrEmpty(pokeName)) Debug.LogWarning("Indie poke must have event name");

			titleText = l10n.Get(pokeName);
			backgroundAtlasNumber = indiePokeInfo.pokeAtlasNumber;
		} else {
			titleText = l10n.Get("lobby_ttl_poke");
			backgroundAtlasNumber = 0;
			pokeName = null;
		}
		

		// With cached data, didGetPokeStatus runs at once and sets OK or Canceled before the loop,
		// so the loop below waits a single frame.
		if (PokePostman.instance.getPokeGameData(pokeName) == null) {
			// Reset because the field keeps its value from the previous visit.
			connectionState = ConnectionState.Connecting;
			requestPokeStatus();
		} else {
			didGetPokeStatus(PokePostman.instance.getPokeGameData(pokeName));
		}

		// do-while yields at least once, giving the request callbacks time to change the state.
		do {
			yield return null;
		} while (connectionState == ConnectionState.Connecting);

		// On Canceled the title bar is not shown and the page is not slid in; the box-full dialog
		// or the error route takes over instead.
		if (connectionState == ConnectionState.OK) {
			lm.showTitleBar(titleText, LobbyTitleBar.Size.Normal, onCliCkBackButton);
			yield return StartCoroutine(lm.tweenObjectPosition(this.gameObject, Vector3.zero).waitTweener());
			if (adapter != null) {
				adapter.pageReady();
			}
		}
	}

	public override System.Collections.IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		// Cleared first, so any handler that runs after leaving takes the no-adapter path.
		removeAdapter();
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(this.gameObject, new Vector3(640f, 0)).waitTweener());
	}

	public void onClickBonusButton() {
		StartCoroutine(_changeLayout(true));
	}

	/// <summary>
	/// Blocks input, slides the page to x 640, swaps the board, slides it back and releases input.
	/// true builds the bonus board; false rebuilds the main board from PokePostman's cached data.
	/// </summary>
	System.Collections.IEnumerator _changeLayout(bool toBonusLayout) {
		LobbyManager lm = LobbyManager.instance;
		lm.blockUI();
		yield return StartCoroutine(lm.tweenObjectPosition(this.gameObject, new Vector3(640f, 0)).waitTweener());

		if (toBonusLayout) {
			bonusLayout();
		} else {
			pokeLayout(PokePostman.instance.getPokeGameData(pokeName));
		}

		yield return StartCoroutine(lm.tweenObjectPosition(this.gameObject, Vector3.zero).waitTweener());
		lm.releaseUI();
	}

	public void onClickNextTimeButton() {
		StartCoroutine(_changeLayout(false));
	}

	/// <summary>
	/// Lays out the board of the current poke, as kept by PokePostman.
	/// </summary>
	public void pokeLayout() {
		pokeLayout(PokePostman.instance.getPokeGameData(pokeName));
	}

	/// <summary>
	/// Resets every hole to unpoked and wires it to onClickHold, then marks each server point as
	/// poked. The bonus button is enabled only when exactly 25 points are poked; with 24 it stays
	/// off.
	/// </summary>
	public void pokeLayout(PokeGameData pokeGamedata) {
		string chestAtlasPath = string.Format("Atlas/Poke/{0}/poke atlas", backgroundAtlasNumber);
		pokeBackground.atlas = ResourceLoader.instance.getAtlas(chestAtlasPath);
		NGUITools.SetActiveSelf(pokeBackground.gameObject, true);
		NGUITools.SetActiveSelf(bonusPokeBackground.gameObject, false);
		// Disabled first, so a null or partial board leaves it off.
		bonusButton.isEnabled = false;

		for (int i=0; i < holds.Length; i++) {
			PokeHole p = holds[i];
			p.readyToPoke();
			p.onClick = onClickHold;
		}
		// Null data or an empty points array leaves every hole fresh.
		if (pokeGamedata != null && pokeGamedata.points != null && pokeGamedata.points.Length > 0) {
			for (int i=0; i < pokeGamedata.points.Length; i++) {
				// Matches by exact Vector2 equality on the hole's point.
				var p = getHoldByPoint(holds, pokeGamedata.points[i]);
				p.poked();
			}
			if (pokeGamedata.points.Length == 25) {
				bonusButton.isEnabled = true;
			}
		}
	}

	/// <summary>
	/// Uses the same atlas path as the main board but swaps which background is active; bonusButton
	/// is left as it was.
	/// </summary>
	void bonusLayout() {
		string chestAtlasPath = string.Format("Atlas/Poke/{0}/poke atlas", backgroundAtlasNumber);
		bonusPokeBackground.atlas = ResourceLoader.instance.getAtlas(chestAtlasPath);
		NGUITools.SetActiveSelf(pokeBackground.gameObject, false);
		NGUITools.SetActiveSelf(bonusPokeBackground.gameObject, true);

		for (int i=0; i < bonusHolds.Length; i++) {
			PokeHole p = bonusHolds[i];
			p.readyToPoke();
			p.onClick = onClickBonusHold;
		}
	}

	/// <summary>
	/// Reads pokeCost from the server settings. With fewer gems than the cost, it offers the gem
	/// store or cancel; with gems equal to or above it, it asks for confirmation, with {num}
	/// replaced by the cost, so a cost of 5 reads "5".
	/// </summary>
	void onClickHold(PokeHole p) {
		LobbyManager lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;

		var list = new System.Collections.Generic.List<ButtonInfo>();

		int pokeCost = Authentication.instance.getServerSetting().pokeCost;
		if (PlayerPostman.instance.playerData.gem < pokeCost) {
			var goToGemStoreButton = new ButtonInfo();
			goToGemStoreButton.buttonText = l10n.Get("dialog_btn_goto_gem_store");
			goToGemStoreButton.buttonColor = Dialog.ButtonColor.Blue;
			goToGemStoreButton.callback = delegate() {
				lm.dialogController.hideTopDialogThen(delegate() {
					lm.changePage(lm.getPage("mid gem"));
				});
			};

			list.Add(goToGemStoreButton);
			list.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
			lm.dialogController.showMediumDialog(null, l10n.Get("dialog_msg_poke_not_enough_gem"), list);
		} else {
			var confirmButton = new ButtonInfo();
			confirmButton.buttonText = l10n.Get("dialog_btn_poke");
			confirmButton.buttonColor = Dialog.ButtonColor.Red;
			confirmButton.callback = delegate() {
				// Stored only on confirm, so cancelling leaves the earlier hole in place.
				_holeToPoke = p;
				// The poke request starts only after the confirm dialog has closed.
				lm.dialogController.hideTopDialogThen(requestPoke);
			};
			list.Add(confirmButton);
			list.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
			lm.dialogController.showMediumDialog(null, l10n.Get("dialog_msg_poke_confirm").Replace("{num}", pokeCost.ToString()), list);
		}
	}

	void onClickBonusHold(PokeHole p) {
		_holeToPoke = p;
		requestPoke();
	}
	
	/// <summary>
	/// Linear scan that returns the first hole at that point, or null when none match.
	/// </summary>
	PokeHole getHoldByPoint(PokeHole[] list, Vector2 point) {
		for (int i=0; i < list.Length; i++) {
			if (list[i].point == point) { return list[i]; }
		}
		return null;
	}
	
	/// <summary>
	/// Starts the rarity sound alongside the hole reveal, then shows a light and a chest under the
	/// poked hole. After the chest appears it gives the get animation 0.5 s, fades out over 1 s,
	/// destroys both objects, opens the detail panel and fades back in over 0.6 s.
	/// </summary>
	System.Collections.IEnumerator pokeAnimation(ChessmanData chessmanData) {
		LobbyManager lm = LobbyManager.instance;

		StartCoroutine(playSound(lm, chessmanData.rarity));
		yield return StartCoroutine(_holeToPoke.show());

		ChestLight chestLight = (GameObject.Instantiate(chestLightPrefab) as GameObject).GetComponent<ChestLight>();
		// Scale and position are reset after parenting so the light sits centred on the hole at
		// unit scale.
		chestLight.transform.parent = _holeToPoke.transform;
		chestLight.transform.localScale = Vector3.one;
		chestLight.transform.localPosition = Vector3.zero;
		chestLight.animateShow(lm);

		Chest chest = (GameObject.Instantiate(chestPrefab) as GameObject).GetComponent<Chest>();
		chest.reset(_holeToPoke.transform);
		chest.transform.localPosition = Vector3.zero;
		chest.changeStyle(chessmanData.rarity);
		yield return StartCoroutine(chest.animateShow());

		// Not awaited; the fade starts after 0.5 s whether or not this has finished.
		StartCoroutine(chest.animateGet());
		yield return new WaitForSeconds(0.5f);

		yield return lm.fadeout(1f);
		
		// Destroyed while the screen is faded out, before the detail panel appears.
		GameObject.Destroy(chestLight.gameObject);
		GameObject.Destroy(chest.gameObject);
		
		lm.detailPanel.showDetail(chessmanData);

		yield return lm.fadein(0.6f);
	}

	/// <summary>
	/// Keeps input blocked for the whole animation and refreshes the gem display from the player's
	/// current data.
	/// </summary>
	System.Collections.IEnumerator runPokeFlow(LobbyManager lm, PokeResultData pokeResult) {
		lm.blockUI();

		ChessmanData chessmanData = null;
		PlayerData playerData = PlayerPostman.instance.playerData;

		lm.topFrame.updateGem(playerData.gem);

		if (adapter == null) {
			// Without an adapter, the revealed piece is taken as the last entry in the player's
			// box.
			BoxData.ChessData chessData = playerData._box.chesspieces[playerData._box.chesspieces.Length - 1];
			chessmanData = ResourceLoader.instance.getChessmanData(chessData.chessId);
		} else {
			chessmanData = adapter.getLastPokedChessmanData();
		}
		
		yield return StartCoroutine(pokeAnimation(chessmanData));
		
		lm.releaseUI();

		if (adapter == null) {
			// Redraws the board from the result's game data, which also checks box space again.
			didGetPokeStatus(pokeResult.pokeGame);
		} else {
			adapter.didPoke();
		}
	}

	/// <summary>
	/// Rarity 3 plays audioClipPoke1 and 4 plays audioClipPoke2; 5 and every other value fall
	/// through to audioClipPoke3.
	/// </summary>
	System.Collections.IEnumerator playSound(LobbyManager lm, int rarity) {
		AudioClip clip = null;

		switch (rarity) {
		case 3: clip = lm.audioClipPoke1; break;
		case 4: clip = lm.audioClipPoke2; break;
		case 5: default: clip = lm.audioClipPoke3; break;
		}

		NGUITools.PlaySound(clip);
		yield return null;
	}
	
	// request
	void requestPokeStatus() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		PokePostman.instance.requestPokeStatus(pokeName, didGetPokeStatus, handleGetPokeStatusError);
	}

	/// <summary>
	/// Hides the connecting dialog, then checks box space: with 50 pieces and space 50 the box
	/// counts as full, the state becomes Canceled, and a dialog offers the gem store or the box
	/// cleanup page. Otherwise it lays out the board and sets OK, which releases enter().
	/// </summary>
	void didGetPokeStatus(PokeGameData pokeGameData) {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialog();
		
		PlayerData playerData = PlayerPostman.instance.playerData;
		if (playerData._box.chesspieces.Length >= playerData._box.space) {
			connectionState = ConnectionState.Canceled;

			var l10n = DCLocalization.instance;
			ButtonInfo goToGemStoreButton = new ButtonInfo();
			goToGemStoreButton.buttonText = l10n.Get("dialog_btn_goto_gem_store");
			goToGemStoreButton.callback = delegate() {
				lm.dialogController.hideTopDialogThen(delegate() {
					lm.changePage(lm.getPage("mid gem"));
				});
			};
			
			ButtonInfo cleanchesspieceBoxButton = new ButtonInfo();
			cleanchesspieceBoxButton.buttonText = l10n.Get("dialog_btn_cleanup_box");
			cleanchesspieceBoxButton.callback = delegate() {
				lm.dialogController.hideTopDialogThen(delegate() {
					lm.changePage(lm.getPage("mid chesspiece"));
				});
			};

			var list = new System.Collections.Generic.List<ButtonInfo>();
			list.Add(goToGemStoreButton);
			list.Add(cleanchesspieceBoxButton);
			lm.dialogController.showMediumDialog(
				null,
				l10n.Get("dialog_msg_poke_box_full"),
				list);
			
		} else {
			pokeLayout(pokeGameData);
			connectionState = ConnectionState.OK;
		}
	}

	/// <summary>
	/// Without an adapter, the cancel action sets Canceled and leaves for the chesspiece page. With
	/// an adapter no cancel action is given; connectionState is set only by this class, so it stays
	/// Connecting until a later status reply.
	/// </summary>
	void handleGetPokeStatusError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		if (adapter == null) {
			lm.handleError(errorCode, code, errorMessage, requestPokeStatus, () => {
				connectionState = ConnectionState.Canceled;
				lm.dialogController.hideConnectionDialog();
				lm.changePage(lm.getPage("mid chesspiece"));
			});
		} else {
			lm.handleError(errorCode, code, errorMessage, requestPokeStatus, null);
		}
	}

	/// <summary>
	/// Truncates the hole's point to ints, so (3,1) is sent as x 3, y 1; with an adapter, the
	/// adapter makes the request.
	/// </summary>
	void requestPoke() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();

		if (adapter == null) {
			PokePostman.instance.requestPoke(pokeName, (int)_holeToPoke.point.x, (int)_holeToPoke.point.y, didPoke, handlePokeError);
		} else {
			adapter.requestPoke(didPoke, handlePokeError);
		}
	}

	/// <summary>
	/// Starts the reveal only after the connecting dialog has closed.
	/// </summary>
	void didPoke(PokeResultData pokeResult) {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialogThen(delegate {
			StartCoroutine(runPokeFlow(lm, pokeResult));
		});
	}

	/// <summary>
	/// An adapter receives every error. Otherwise the default button only closes the dialog. The
	/// 90001 branch keeps that button and fills the error-code placeholders; 90002 and 90006 swap
	/// it for okButton, which leaves for the chesspiece page; any other code goes to the generic
	/// handler.
	/// </summary>
	void handlePokeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		if (adapter != null) {
			adapter.handlePokeError(errorCode, code, errorMessage);
			return;
		}

		LobbyManager lm = LobbyManager.instance;
		var l10n = DCLocalization.instance;
		
		var list = new System.Collections.Generic.List<ButtonInfo>();
		
		list.Add(lm.dialogController.connectionOKThenCloseButton("dialog_btn_ok"));
		string message = null;

		// Built up front but used only by the 90002 and 90006 branches.
		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.callback = (delegate() {
			lm.dialogController.hideConnectionDialogThen(delegate() {
				lm.changePage(lm.getPage("mid chesspiece"));
			});
		});

		if (ServerConnection.MatchErrorCode(90001, code)) {
			message = l10n.Get("dialog_msg_poke_not_enough_gem_in_server");
			message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
			message = message.Replace("{code}", code);
			lm.dialogController.showConnectionMessage(message, list);
		} else if (ServerConnection.MatchErrorCode(90002, code)) {
			message = l10n.Get("dialog_msg_poke_event_expired");
			list.Clear();
			list.Add(okButton);
			lm.dialogController.showConnectionMessage(message, list);
		} else if (ServerConnection.MatchErrorCode(90006, code)) {
			// Discards PokePostman's cached poke data before the page is left.
			PokePostman.instance.clearPokeData();
			message = l10n.Get("dialog_msg_poke_status_incorrect");
			message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
			message = message.Replace("{code}", code);
			list.Clear();
			list.Add(okButton);
			lm.dialogController.showConnectionMessage(message, list);
		} else {
			lm.handleError(errorCode, code, errorMessage, null, null);
		}
	}

	void setAdapter(IPokeAdapter pokeAdapter) {
		adapter = pokeAdapter;
	}

	void removeAdapter() {
		adapter = null;
	}

	/// <summary>
	/// Without an adapter, goes back to the chesspiece page; otherwise the adapter decides.
	/// </summary>
	void onCliCkBackButton() {
		LobbyManager lm = LobbyManager.instance;

		if (adapter == null) {
			lm.changePage(lm.getPage("mid chesspiece"));
		} else {
			adapter.onClickBackButton();
		}
	}
	
}
