/*
 * Fills a lobby avatar button with one companion's record. applyData stores the record, hides the
 * comment label, shows the support leader's chessman, and writes the name, a localized rank and a
 * relative last-login time. getAvatarData reads the stored record, so it must only be called after
 * applyData and before clearData.
 */
using System;
using JsonFx.Json;
using UnityEngine;

public class FriendButton : LobbyAvatarButton {
  protected RelationshipData.CompanionData friendData;

  public virtual void applyData(RelationshipData.CompanionData data) {
    friendData = data;
    DCLocalization l10n = DCLocalization.instance;
    NGUITools.SetActiveSelf(commentLabel.gameObject, false);
    useDisplayChessman(getAvatarData(), null);
    subjectLabel.text = data.player.playerName;
    rankLabel.text = l10n.Get("friend_message_rank").Replace("{num}", data.player.rank.ToString());
    dateLabel.text = lastLoginString(data.player.lastTokenTime);
  }

  public RelationshipData.CompanionData getData() {
    return friendData;
  }

  public virtual void clearData() {
    friendData = null;
  }

  protected static string lastLoginString(DateTime lastTokenTime) {
    DCLocalization l10n = DCLocalization.instance;
    TimeSpan elapseTime = Authentication.instance.getNow() - lastTokenTime;
    int elapsedSeconds = System.Convert.ToInt32(elapseTime.TotalSeconds);

    // The largest unit that fits is used, and integer division truncates before FloorToInt. For
    // example, 90000 seconds gives 1 day, 7200 gives 2 hours and 59 gives 0 minutes.
    if(elapsedSeconds >= 86400) {
      return l10n.Get("friend_time_days").Replace("{num}", Mathf.FloorToInt(elapsedSeconds / 86400).ToString());
    }
    else if(elapsedSeconds >= 3600) {
      return l10n.Get("friend_time_hours").Replace("{num}", Mathf.FloorToInt(elapsedSeconds / 3600).ToString());
    }
    else {
      return l10n.Get("friend_time_minutes").Replace("{num}", Mathf.FloorToInt(elapsedSeconds / 60).ToString());
    }    
  }
  
  public virtual ChessmanData getAvatarData() {
    return ResourceLoader.instance.getChessmanData(friendData.player.getSupportLeader());
  }
}
