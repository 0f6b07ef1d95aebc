/*
 * Base class for dialogs. It fills a fixed set of UIButton slots from ButtonInfo entries, lays
 * them out in a UITable as one row or one column, and recolors button sprites by rewriting their
 * names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Dialog : DCBase {
    
    public enum ButtonColor {
        Blue,
        Red
    }

    /// <summary>
    /// One column per entry puts all buttons in a single row.
    /// </summary>
    protected void setHorizontalButtons(UITable buttonTable, UIButton[] buttonList, List<ButtonInfo> infoList) {
        setButtonTable(buttonTable, buttonList, infoList, infoList.Count);
    }

    /// <summary>
    /// A single column stacks the buttons; more than two buttons get tighter 20-unit vertical
    /// padding instead of 30.
    /// </summary>
    protected void setVerticalButtons(UITable buttonTable, UIButton[] buttonList, List<ButtonInfo> infoList) {
        if(infoList.Count > 2) {
            buttonTable.padding = new Vector2(0, 20.0f);
        }
        else {
            buttonTable.padding = new Vector2(0, 30.0f);
        }
        setButtonTable(buttonTable, buttonList, infoList, 1);
    }

    /// <summary>
    /// Slots beyond infoList are hidden, and entries beyond buttonList are ignored. Each slot's
    /// scale tween is disabled and its scale reset, so an earlier animation cannot leave it shrunk.
    /// </summary>
    private void setButtonTable(UITable buttonTable, UIButton[] buttonList, List<ButtonInfo> infoList, int column) {
        for(int index = 0; index < buttonList.Length; index++) {
            var tweenScale = buttonList[index].GetComponent<TweenScale>();
            if(tweenScale != null) {
                tweenScale.enabled = false;
            }

            buttonList[index].transform.localScale = Vector3.one;
            if(infoList.Count > index) {
                NGUITools.SetActiveSelf(buttonList[index].gameObject, true);
                UIButton button = buttonList[index];
                setButtonColor(button, infoList[index].buttonColor);
                // Set replaces any click handler left from a previous use of this slot.
                EventDelegate.Set(button.onClick, infoList[index].callback);
                button.isEnabled = true;
                button.GetComponentInChildren<UILabel>().text = infoList[index].buttonText;
            }
            else {
                NGUITools.SetActiveSelf(buttonList[index].gameObject, false);
            }
        }
        buttonTable.columns = column;
        buttonTable.Reposition();
    }

    /// <summary>
    /// The third regex group is the word after "dialog btn" and one character. Every occurrence of
    /// that word in the normal and disabled sprite names becomes the lowercase color, so "dialog
    /// btn x blue" with Red becomes "dialog btn x red". Names that do not match are left unchanged.
    /// </summary>
    protected void setButtonColor(UIButton button, ButtonColor buttonColor) {
        var r = new Regex(@"^(dialog btn) (\w) (\w+)");
        Match mathcResult = r.Match(button.normalSprite);
        if(mathcResult.Success && mathcResult.Groups.Count == 4) {
            string colorString = buttonColor.ToString().ToLower();
            button.normalSprite = button.normalSprite.Replace(mathcResult.Groups[3].Value, colorString);
            button.disabledSprite = button.disabledSprite.Replace(mathcResult.Groups[3].Value, colorString);
        }
    }
}
