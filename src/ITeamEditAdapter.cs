/*
 * Adapter for the team edit page: page, back and clear hooks, a team check and a save callback.
 */
using System.Collections.Generic;

public interface ITeamEditAdapter
{
	void pageReady();

	void onClickBackButton();

	void onClickClearButton();

	bool verifyTeam(List<string> teamMembers);

	void saveOK();
}
