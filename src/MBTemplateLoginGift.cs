/*
 * A gift message whose description also fills {eventStartDate} and {eventEndDate} from the dates
 * in messageParam. The dates are shown in local time using a localized custom format string.
 * Rewards and buttons come unchanged from MBTemplateGift.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MBTemplateLoginGift : MBTemplateGift {

	public MBTemplateLoginGift (MessageButton messageButton) {
		button = messageButton;
	}

	protected override string getDescription (DCLocalization l10n, MessageData messageData) {
		var desc = base.getDescription (l10n, messageData);

		var param = messageData.messageParam as Dictionary<string, object>;
		// Both keys must be present, or the indexer throws. A null string converts to
		// DateTime.MinValue.
		var eventStartDate = Convert.ToDateTime (param ["eventStartDate"] as string);
		var eventEndDate = Convert.ToDateTime (param ["eventEndDate"] as string);
		var timeFormat = l10n.Get ("event_login_gift_time_format");
		var startTime = string.Format ("{0:" + timeFormat + "}", eventStartDate.ToLocalTime ());
		var endTime = string.Format ("{0:" + timeFormat + "}", eventEndDate.ToLocalTime ());

		desc = desc.Replace ("{eventStartDate}", startTime);
		desc = desc.Replace ("{eventEndDate}", endTime);
		return desc;
	}
}
