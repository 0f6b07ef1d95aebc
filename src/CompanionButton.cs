/*
 * Fills a friend-list button from companion data: it hides the state icon, shows the player's
 * avatar, name, rank and last-login text, and picks a localized comment and colour depending on
 * whether the player is a stranger.
 */
using UnityEngine;

public class CompanionButton : FriendButton {
    public void applyData(RelationshipData.CompanionData data, bool isStranger) {
        friendData = data;

        NGUITools.SetActiveSelf(stateIcon.gameObject, false);

        useDisplayChessman(getAvatarData(), null);

        DCLocalization localization = DCLocalization.instance;

        subjectLabel.text = friendData.player.playerName;
        rankLabel.text = localization.Get("friend_message_rank").Replace("{num}", friendData.player.rank.ToString());
        dateLabel.text = lastLoginString(friendData.player.lastTokenTime);

        if (isStranger) {
            commentLabel.text = localization.Get("companion_stranger");
            commentLabel.color = Constants.CompanionStrangerColor;
        } else {
            commentLabel.text = localization.Get("companion_friend");
            commentLabel.color = Constants.CompanionFriendColor;
        }

        // The button can be clicked only while the companion is flagged available.
        isEnabled = friendData.available;
    }
}
