/*
 * A message list that counts as expired 30 seconds after it is constructed, measured on
 * Authentication's clock.
 */
using System;
using JsonFx.Json;

public class MessageBoxData
{
	public MessageData[] messages;
	public DateTime expired;

	public MessageBoxData(){
		expired = Authentication.instance.getNow ();
		expired = expired.AddSeconds (30);
	}
	
	public bool isExpired () {
		return Authentication.instance.getNow()>=expired;
	}
}
