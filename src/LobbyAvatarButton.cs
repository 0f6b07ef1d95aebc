/*
 * A lobby button that shows a chessman portrait with its labels. Without chessman data it shows a
 * fallback icon instead.
 */
using UnityEngine;

public class LobbyAvatarButton : LobbyMidButton
{
	public DisplayChessman displayChessman;
	public UILabel subjectLabel;
	public UISprite stateIcon;
	public UILabel rankLabel;
	public UILabel dateLabel;
	public UILabel commentLabel;

	void Start()
	{
		displayChessman.resize88();
	}

	/// <summary>
	/// With data, the portrait gets a long-press handler that shows details. With null, the
	/// fallback icon is used and the handler is set to null.
	/// </summary>
	public void useDisplayChessman(ChessmanData chessmanData, BoxData.ChessData chessData)
	{
		if (chessmanData != null)
		{
			displayChessman.useData(chessmanData, chessData);
			displayChessman.handLayout();
			
			displayChessman.GetComponent<DCUIEventHandler>().setHandler(new UEHLongPressShowDetail());
		}
		else
		{
			displayChessman.useNomadsIcon();
			displayChessman.GetComponent<DCUIEventHandler>().setHandler(null);
		}
	}

	public void setStateIcon(StateIconStyle style)
	{
		setStateIcon(stateIcon, style);
	}
}
