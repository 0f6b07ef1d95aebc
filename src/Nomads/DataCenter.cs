/*
 * Key-to-object store, used either through the shared instance from DefaultCenter or through
 * separate instances. Values are untyped, so callers must cast what getData returns.
 */
using System.Collections.Generic;

namespace Nomads
{
	public class DataCenter
	{
		private static DataCenter defaultCenter;
		
		private Dictionary<string, object> dictionary;		
		
		
		
		public DataCenter()
		{
			this.dictionary = new Dictionary<string, object>();			
		}

		public static DataCenter DefaultCenter()
		{
			if (defaultCenter == null)
			{
				// Created on the first call and only assigned here, so every caller of
				// DefaultCenter shares one store.
				defaultCenter = new DataCenter();				
			}
			return defaultCenter;

		}
		
		public void setData(string dataKey, object data)
		{			
			if (dictionary.ContainsKey(dataKey))
			{
				dictionary[dataKey] = data;
			}
			else
			{
				dictionary.Add (dataKey, data);
			}
		}
		
		public object getData(string dataKey, object defaultData)
		{
			if (!dictionary.ContainsKey(dataKey))
			{
				// A missing key is stored together with its default, so a later getData(dataKey)
				// returns that value instead of throwing KeyNotFoundException.
				dictionary.Add(dataKey, defaultData);
				
			}
			return dictionary[dataKey];
			
		}

		public object getData(string dataKey)
		{
			return dictionary[dataKey];

		}

		public bool hasKey(string dataKey)
		{
			return dictionary.ContainsKey(dataKey);
		}

		public bool removeKey(string datakey)
		{
			return dictionary.Remove(datakey);
		}

		public int count()
		{
			return dictionary.Count;
		}
		
		public void clear()
		{			
			dictionary.Clear();
		}
		
		~DataCenter()
		{
			clear();
		}
	}
}
