/*
 * Fills a lobby mission button either from a mission group or from one mission within a group.
 * Both paths pick the button icon from the group's style and set the state icon from the tag
 * MissionPostman reports. They set the main label from the downloaded text table. The group path
 * then refreshes event or opening countdowns once a second. The mission path shows the stamina
 * cost and rechecks once a second whether the lobby's current stamina covers it, toggling
 * isEnabled.
 */
using UnityEngine;
using System;

public class LobbyMissionButton : LobbyMidButton {
    public UILabel mainLabel;
    public UISprite buttonIcon;
    public UISprite stateIcon;
    public UILabel leftCommentLabel;
    public UILabel rightCommentLabel;
    public UIButton infoButton;
    
    public enum IconStyle {
        Regular,
        Puzzle,
        Routine,
        OneTime,
        Try,
    };

    /// <summary>
    /// Set by both use methods; the repeating group check returns early while it is null.
    /// </summary>
    private PlayerMissionData.MissionGroupData groupData;
    /// <summary>
    /// Set only by useSubMissionData and read by checkStamina.
    /// </summary>
    private PlayerMissionData.MissionData subMissionData;
    
    // ------------------------------------------ //
    #region - Inner method
    
    private void setButtonIcon(IconStyle style) {
        switch (style) {
        case IconStyle.Puzzle: {
            buttonIcon.spriteName = "mid puzzle mission icon";
            break;
        }
        case IconStyle.Routine: {
            buttonIcon.spriteName = "mid routine mission icon";
            break;
        }
        case IconStyle.OneTime: {
            buttonIcon.spriteName = "mid onetime mission icon";
            break;
        }
        case IconStyle.Try: {
            buttonIcon.spriteName = "mid try mission icon";
            break;
        }
        case IconStyle.Regular:
        // Regular and any unlisted value share the default icon.
        default: {
            buttonIcon.spriteName = "mid mission icon";
            break;
        }
        }        
    }
    
    #endregion
    
    // =========================================================== //
    #region - Event Group Interface
    
    public PlayerMissionData.MissionGroupData getGroupData () {
        return groupData;
    }
    
    public void useGroupData(PlayerMissionData.MissionGroupData data, MissionPostman.MissionType mType) {        
        groupData = data;
        
        setButtonIcon(data.buttonStyle);
        
        MissionPostman.ButtonTag buttonTag = MissionPostman.instance.getGroupTag(mType, groupData.groupId);
        // A tag outside these three leaves the state icon as it was.
        if (buttonTag == MissionPostman.ButtonTag.Clear) {
            setStateIcon(stateIcon, StateIconStyle.Clear);
        } else if (buttonTag == MissionPostman.ButtonTag.New) {
            setStateIcon(stateIcon, StateIconStyle.New);
        } else if (buttonTag == MissionPostman.ButtonTag.None) {
            setStateIcon(stateIcon, StateIconStyle.None);
        }
        
        var lm = DCLocalization.instance;
        // Uses the downloaded table when one is present; the group name itself is shown if it has
        // no entry there.
        mainLabel.text = lm.Get(groupData.groupName, true);

        // Both use methods start a repeating invoke and cancel the other one. OnDisable cancels
        // whichever is running.
        CancelInvoke("checkStamina");
        // Runs immediately and then every second until cancelled.
        InvokeRepeating("checkGroupEvent", 0f, 1f);
    }
    
    private void checkGroupEvent() {
        if (groupData == null) return;

        var currEvent = groupData.getCurrentEvent();
        // With no current event, the right label shows the time until the group opens while that
        // is positive, otherwise both labels are cleared.
        if (currEvent == null) {
            int remainOpenSeconds = groupData.getRemainOpenSeconds();
            if (remainOpenSeconds > 0) {
                leftCommentLabel.text = null;
                rightCommentLabel.text = remainTimeToString(remainOpenSeconds);
            } else {
                leftCommentLabel.text = null;
                rightCommentLabel.text = null;
            }
        } else {
            var lm = DCLocalization.instance;
            leftCommentLabel.text = lm.Get(currEvent.name);
            rightCommentLabel.text = getEventRemainTimeString(currEvent.endDate);
        }
    }
    
    private string getEventRemainTimeString(DateTime endDate) {
        TimeSpan elapsedSpan = endDate - Authentication.instance.getNow();
        // Convert.ToInt32 rounds to the nearest second; a past end date gives a negative count,
        // which shows as 0 minutes.
        int remainSeconds = Convert.ToInt32(elapsedSpan.TotalSeconds);
        
        return remainTimeToString(remainSeconds);
    }
    
    private string remainTimeToString(int remainSeconds) {
        var lm = DCLocalization.instance;
        
        // Uses the largest whole unit, truncated: 90000 seconds gives 1 day, 7200 gives 2 hours,
        // and 59 or less gives 0 minutes.
        if (remainSeconds >= 24 * 3600) {
            return lm.Get("event_remain_days").Replace("{num}", (remainSeconds / (24 * 3600)).ToString());
        } else if (remainSeconds >= 3600) {
            return lm.Get("event_remain_hours").Replace("{num}", (remainSeconds / 3600).ToString());
        } else if (remainSeconds >= 60) {
            return lm.Get("event_remain_minutes").Replace("{num}", (remainSeconds / 60).ToString());
        }
        
        
        return lm.Get("event_remain_minutes").Replace("{num}", "0");
    }
    
    #endregion
    
    // =========================================================== //
    #region - Submission Group Interface
    
    public PlayerMissionData.MissionData getSubMissionData() {
        return subMissionData;
    }
    
    public void useSubMissionData(PlayerMissionData.MissionGroupData gData, PlayerMissionData.MissionData missionData, MissionPostman.MissionType mType) {
        groupData = gData;
        subMissionData = missionData;
        
        setButtonIcon(gData.buttonStyle);
        
        MissionPostman.ButtonTag buttonTag = MissionPostman.instance.getMissionTag(mType, groupData.groupId, subMissionData.missionId);
        if (buttonTag == MissionPostman.ButtonTag.Clear) {
            setStateIcon(stateIcon, StateIconStyle.Clear);
        } else if (buttonTag == MissionPostman.ButtonTag.New) {
            setStateIcon(stateIcon, StateIconStyle.New);
        } else if (buttonTag == MissionPostman.ButtonTag.None){
            setStateIcon(stateIcon, StateIconStyle.None);
        }
        
        var lm = DCLocalization.instance;
        // Same lookup as the group name: downloaded text first, else the mission name itself.
        mainLabel.text = lm.Get(subMissionData.missionName, true);
        
        leftCommentLabel.text = lm.Get("mission_button_stamina").Replace("{num}", 
            subMissionData.stamina.ToString());
        
        rightCommentLabel.text = null;

        CancelInvoke("checkGroupEvent");
        // Replaces the group countdown with a once-a-second stamina check.
        InvokeRepeating("checkStamina", 0f, 1f);
    }
    
    private void checkStamina() {
        LobbyManager lobbyManager = LobbyManager.instance;
        // Enabled exactly when current stamina meets the cost: 5 of 5 enables the button and 4 of
        // 5 masks it.
        if (lobbyManager.getCurrentStamina() >= subMissionData.stamina) {
            isEnabled = true;
        } else {
            isEnabled = false;
        }
    }
    
    private void OnDisable() {
        // Stops both repeating checks; a use method must run again to restart them after the
        // object is re-enabled.
        CancelInvoke();
    }
    
    #endregion
};
