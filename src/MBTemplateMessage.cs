/*
 * Plain system message: it reuses the transfer-code dialog and delete flow but shows the localized
 * content without filling any placeholders.
 */
using UnityEngine;


public class MBTemplateMessage : MBTemplateTransferCode {
	public MBTemplateMessage (MessageButton messageButton) {
		button = messageButton;
	}

	~MBTemplateMessage () {
		button = null;
	}

	protected override string getDescription (DCLocalization l10n, MessageData messageData) {
		var content = messageData.getContent(l10n);
		return content;
	}
}
