/*
 * News payload with paragraphs and poke event lists. getClosestPokeEventFromList returns the
 * not-yet-ended event that ends soonest. It returns null for a null or empty list, or when every
 * event has already ended.
 */
using System;

public class NewsData
{
	public class ParagraphData {
		public string title;
		public string description;
		public DateTime eventStartDate;
		public DateTime eventEndDate;
	}
	
	// 用來處理每個event的資料結構
	public class PokeInfoData {
		public string eventName;
		public string buttonSprite;
		public int pokeAtlasNumber;
		public DateTime startDate;
		public DateTime endDate;
	}

	public DateTime expired;
	public int newMessages;
	public int loginDates;
	public ParagraphData[] news;
	public PokeInfoData[] poke;
	public PokeInfoData[] indiePoke;
	
	public PokeInfoData getClosestPokeEventFromList(PokeInfoData[] list)
	{
		if (list != null && list.Length > 0)
		{
			// Sorts the caller's array in place, so passing poke or indiePoke reorders that field
			// itself.
			Array.Sort(list, delegate(NewsData.PokeInfoData a, NewsData.PokeInfoData b) {
	    		return a.endDate.CompareTo(b.endDate);
			});
			
			for (int i = 0; i < list.Length; i++) {
				// The first entry after the ascending sort whose end is still in the future is the
				// soonest-ending live event.
				if (list[i].endDate > Authentication.instance.getNow()) 
				{
					return list[i];
				}
			}
			
			return null;
		}
		else
		{
			return null;
		}
	}	
}
