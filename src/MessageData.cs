/*
 * Holds one inbox message. getSubject and getContent prefer the plain subject or message text.
 * When that is empty, they use the entry for the current localization language, and otherwise
 * return an empty string.
 */
using System;
using System.Collections.Generic;

public class MessageData
{
	public enum MessageTemplate
	{
		Gift,
		EventGift,
		RequestFriend,
		FriendResponse,
		TransferCode,
		Message
	}

	public string _id;
	public MessageTemplate template;
	public DateTime createAt;
	public PlayerInfoData sendFrom;
	public bool isRead;
	public string readCommand;
	public object readParam;
	public string subject;
	public string message;
	public Dictionary<string,string> l10nSubject;
	public Dictionary<string,string> l10nContent;
	public object messageParam;

	public string getSubject(DCLocalization l10n){
		if (!string.IsNullOrEmpty(subject))
		{
			return subject;
		}
		
		// A missing language key gives an empty string; no other language is tried as a fallback.
		if (l10nSubject != null && l10nSubject.ContainsKey(l10n.currentLanguage))
		{
			return l10nSubject[l10n.currentLanguage];
		}
		
		return string.Empty;
	}
	
	public string getContent(DCLocalization l10n){
		if (!string.IsNullOrEmpty(message))
		{
			return message;
		}
		
		// Same fallback order as getSubject: plain text first, then the entry for the current
		// language.
		if (l10nContent != null && l10nContent.ContainsKey(l10n.currentLanguage))
		{
			return l10nContent[l10n.currentLanguage];
		}
		
		return string.Empty;
	}

}
