/*
 * A tutorial list button that shows its step text and one of three states relative to the next
 * step to do. Earlier steps, or a negative next index, are shown cleared and disabled. The
 * matching step is enabled with a New icon. Later steps are disabled with no icon.
 */
using UnityEngine;

public class MidTutorialButton : LobbyMidButton
{
	public UILabel mainLabel;
	public UISprite stateIcon;

	private int tutorialIndex;

	public int getTutorialIndex()
	{
		return tutorialIndex;
	}

	public void setTutorialIndex(int nextTutorialIndex, int index)
	{
		tutorialIndex = index;
		mainLabel.text = DCLocalization.instance.Get("mission_tutorial_"+tutorialIndex);
		if (nextTutorialIndex < 0)
		{
			useClearLayout();
		}
		else if (index < nextTutorialIndex)
		{
			useClearLayout();
		}
		else
		{
			if (index == nextTutorialIndex)
			{
				useNewLayout();
			}
			else
			{
				useNotYetLayout();
			}
		}
	}

	private void useClearLayout()
	{
		isEnabled = false;
		setStateIcon(stateIcon, StateIconStyle.Clear);
	}

	private void useNewLayout()
	{
		isEnabled = true;
		setStateIcon(stateIcon, StateIconStyle.New);
	}

	private void useNotYetLayout()
	{
		isEnabled = false;
		setStateIcon(stateIcon, StateIconStyle.None);
	}
}
