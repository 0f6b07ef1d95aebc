/*
 * Adapter for the smelt page: page and back hooks, a material check and an OK callback.
 */
using System.Collections.Generic;

public interface ISmeltAdapter
{
	void pageReady();

	void onClickBackButton();

	bool verifyMaterial(List<BoxData.ChessData> materials);

	void smeltOK();
}
