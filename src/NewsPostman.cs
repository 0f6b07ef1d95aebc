/*
 * Holds the latest news fetched for the current localization language. getNewsData always sends a
 * request, even when the cache is fresh. Callers decide whether a fetch is needed by checking
 * isNewsExpired, which treats missing news as expired and compares the stored expiry with
 * Authentication's current time.
 */
using System.Collections;

public class NewsPostman {
	#region singleton
	private static NewsPostman mInstance;

	public static NewsPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new NewsPostman();
			}

			return mInstance;
		}
	}
	#endregion
	
	//////////////////////////////////////////////////////////////////////////
	#region member variables
	private NewsData _newsData = null;
	
	public NewsData newsData {
		get {
			return _newsData;
		}
	}
	//////////////////////////////////////////////////////////////////////////
	#endregion
	
	public bool isNewsExpired() {
		if (_newsData == null) {
			return true;
		}
		
		return Authentication.instance.getNow() >= _newsData.expired;
	}
	
	public void getNewsData(System.Action<NewsData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		// The language comes from DCLocalization at send time, so news cached under one language
		// stays cached after a language switch until it is fetched again.
		param.Add("string lang", DCLocalization.instance.currentLanguage);
		APIPostman.instance.send<NewsData>("news/getNews", param, (response) => {
			_newsData = response.result;
			onSuccess(_newsData);
		}, onFail);
	}

	~NewsPostman() {
		_newsData = null;
	}
}
