/*
 * Lays out a small dialog: a color-tagged message, plus a button row shown only when at least one
 * button is given. Each call first hides both parts.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogSmall : Dialog
{
    public UILabel descriptionLabel;
    public UITable buttonsTable;
    public UIButton[] buttons;

    public void layout(string descText, List<ButtonInfo> buttonInfoList)
    {
        inactiveAll();
        
        NGUITools.SetActiveSelf(descriptionLabel.gameObject, true);
        descriptionLabel.text = "[281e00]" + descText + "[-]";

        if (buttonInfoList != null && buttonInfoList.Count > 0)
        {
            NGUITools.SetActiveSelf(buttonsTable.gameObject, true);
            setHorizontalButtons(buttonsTable, buttons, buttonInfoList);
        }
    }

    private void inactiveAll()
    {
        NGUITools.SetActiveSelf(descriptionLabel.gameObject, false);
        NGUITools.SetActiveSelf(buttonsTable.gameObject, false);
    }
}
