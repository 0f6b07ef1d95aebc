/*
 * News page that runs a fixed chain of server requests before showing anything. The chain is:
 * server settings, chessman dictionary version, string dictionary version, smelt version, then
 * news. Each step shows the connecting dialog and starts the next step only on success. A failed
 * step is retried through the lobby's error handler with no cancel path. The news is shown as one
 * dialog combining the login-day count with each item's title and date-filled description. Closing
 * it either offers the message box, when new messages exist, or returns to the lobby's default
 * page.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PageNews : LobbyPage
{
	public override string getPageName ()
	{
		return "news";
	}
	
	public override bool canChangeToNews()
	{
		return false;
	}
	
	public override bool isTabEnabled ()
	{
		return false;
	}
	
	public override bool isTabHidden ()
	{
		return false;
	}
	
	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.None;
	}
	
	/// <summary>
	/// Kept so closeNews can read the new-message count; leave clears it.
	/// </summary>
	private NewsData _data = null;
	
	/// <summary>
	/// Set only in didGetNews. With no cancel path, enter waits until the news dialog has been
	/// built.
	/// </summary>
	private bool connectionOK = false;
	public override System.Collections.IEnumerator enter (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		connectionOK = false;
		
		requestServerSettings();
		while(!connectionOK){yield return null;}
		
		// The title bar appears only once the news dialog is up, and enter then waits for the
		// delay that showTitleBar returns.
		float showTitleBarDelay = lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_news"), LobbyTitleBar.Size.Normal);		
		
		yield return new WaitForSeconds(showTitleBarDelay);
	}
	
	public override System.Collections.IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		_data = null;
		yield return new WaitForSeconds(lm.hideTitleBar());		
	}
	
	void requestServerSettings()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		// First step of the chain. The response is not used here; success simply moves on to the
		// chessman dictionary check.
		Authentication.instance.requestServerSetting(
			delegate (ServerSettingData res){
				checkChessmanDictionary();
			}, 
			handleRequestServerSettingsError
			);
	}
	
	void checkChessmanDictionary()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		ChessPostman.instance.checkChessmanDictionaryVersion(
			checkDownloadableData, 
			handleCheckChessmanDictionaryError
			);
	}
	
	void checkDownloadableData()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		DownloadPostman.instance.checkStringDictionaryVersion(
			checkSmeltData, 
			handleCheckDownloadableDataError
			);	
	}
	
	void checkSmeltData()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		DownloadPostman.instance.checkSmeltVersion(
			getNews, 
			handleCheckSmeltDataError
			);	
	}
	
	void getNews()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		NewsPostman.instance.getNewsData(delegate(NewsData newsData)
		{
			// didGetNews runs only after the connection dialog has closed.
			lm.dialogController.hideConnectionDialogThen(delegate {
				didGetNews(newsData);
			});	
		}, handleGetNewsError);
	}
	
	void didGetNews(NewsData newsData)
	{
		connectionOK = true;
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		
		// 显示新闻
		_data = newsData;
		// {num} becomes the login-day count, for example 5. Each news item then adds a blank line,
		// its title and its description.
		string content = l10n.Get("dialog_msg_news_login_dates")
						.Replace("{num}", newsData.loginDates.ToString())
						+ "\n";

		if(newsData.news != null)
		{
			string timeFormat = l10n.Get("news_time_format");
			for(int i = 0; i < newsData.news.Length; i++)
			{
				content += "\n";
				content += (newsData.news[i].title + "\n");
				
				string description = newsData.news[i].description;
				// Date placeholders are filled with local-time dates, formatted by embedding the
				// localized custom format string into a composite format item.
				description = description.Replace("{eventStartDate}", 
				                                   string.Format("{0:" + timeFormat + "}", newsData.news[i].eventStartDate.ToLocalTime()));
				description = description.Replace("{eventEndDate}", 
				                                   string.Format("{0:" + timeFormat + "}", newsData.news[i].eventEndDate.ToLocalTime()));
				content += (description + "\n");
			}
		}

		List<ButtonInfo> bis = new List<ButtonInfo>(1);
		
		ButtonInfo bi1 = new ButtonInfo();
		bi1.buttonText = l10n.Get("dialog_btn_ok");
		bi1.callback = closeNews;
		bis.Add(bi1);

		lm.dialogController.showMediumDialog(l10n.Get("dialog_ttl_news"), content, bis, true);
	}
	
	void closeNews()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		// When there are new messages (for example, 3), a second dialog offers the message box.
		// Otherwise the top dialog closes and the lobby's default page opens.
		if(_data.newMessages > 0)
		{
			List<ButtonInfo> bis = new List<ButtonInfo>(1);
			
			ButtonInfo bi1 = new ButtonInfo();
			bi1.buttonText = l10n.Get("dialog_btn_ok");
			bi1.callback = gotoMessageBox;
			bis.Add(bi1);
			
			string newsCount = _data.newMessages.ToString();
			lm.dialogController.showMediumDialog(null, l10n.Get("dialog_msg_unread_message").Replace("{num}", newsCount), bis, true);
		}
		else
		{
			lm.dialogController.hideTopDialog();
			lm.changePage(lm.defaultPage);
		}
	}
	
	void gotoMessageBox()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideTopDialog();
		lm.changePage(lm.getPage("messages"));
	}

	void handleRequestServerSettingsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		// Each error handler retries only its own step, with null as the other action, so a
		// failure in the middle of the chain resumes at that step.
		lm.handleError(errorCode, code, errorMessage, requestServerSettings, null);
	}
	
	void handleCheckChessmanDictionaryError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, checkChessmanDictionary, null);
	}
	
	void handleCheckDownloadableDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, checkDownloadableData, null);
	}
	
	void handleCheckSmeltDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, checkSmeltData, null);
	}

	void handleGetNewsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, getNews, null);
	}
}
