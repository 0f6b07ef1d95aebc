/*
 * A message button that supplies a localized subject, avatar data and a dialog.
 */
using System;

public interface IMessageButtonTemplate
{
	String getSubject(DCLocalization l10n);

	ChessmanData getAvatarData();

	void showDialog();
}
