/*
 * Publish-subscribe hub keyed by notification name. onNotification appends a sender filter and a
 * handler, and postNotification calls the matching handlers in subscription order. The
 * offNotification overloads remove subscriptions by name, by sender and by handler. A handler that
 * returns false stops delivery to the remaining subscribers. DefaultCenter lazily creates one
 * shared instance, while separately constructed instances keep their own subscriptions.
 */
using System;
using System.Collections.Generic;


namespace Nomads
{
	/*
	 * 源自《Push Singletons》
	 * 
	 * （所注册的接收者），保留Notification的sender的引用而持续存在 sender，如果这些 sender 是子游戏对象，那么因为gameobject的销毁导致的onNotification内部出错；
	 */
	public class NotificationCenter
	{
		#region  注册消息的代理			
		private class RegisterInfo
		{			
			
			public readonly object sender;
			public readonly NotificationHandler handler;

			public RegisterInfo(object sender, NotificationHandler handler)
			{
				this.sender = sender;
				this.handler = handler;
			}
		}
		#endregion

		#region 消息以及回调的delegate
		public delegate bool NotificationHandler(string notification, object sender, Dictionary<String, object> moreInfo);
		#endregion			

		//ht[key]=value
		private Dictionary<string, List<RegisterInfo>> subscriptionInfo;

		private static NotificationCenter defaultCenter;

		

		public NotificationCenter()
		{
			this.subscriptionInfo = new Dictionary<string, List<RegisterInfo>>();
			
		}
		
		public static NotificationCenter DefaultCenter()
		{
			if (defaultCenter == null)
			{
                defaultCenter = new NotificationCenter();
				
			}
			return defaultCenter;			
			
		}

		


		

		public void postNotification(string notification, object sender = null, Dictionary<string, object> moreInfo = null)
		{
			if (subscriptionInfo.ContainsKey(notification))
			{
				foreach (var registerInfo in subscriptionInfo[notification])
				{

					//sender是null，或与注册时的一致才发送
					if (registerInfo.sender == null || registerInfo.sender == sender)
					{
						bool isContinue = registerInfo.handler(notification, sender, moreInfo);
						if (!isContinue) break;
						
					}
				}
			}

		}

		public void onNotification(string notification, object sender, NotificationHandler handler)
		{			
			if (!subscriptionInfo.ContainsKey(notification))
			{				
				// Duplicates are not checked, so registering the same handler twice makes it run
				// twice per post.
				subscriptionInfo.Add(notification, new List<RegisterInfo>());
			}

			var subscription = new RegisterInfo(sender, handler);
			subscriptionInfo[notification].Add(subscription);

		}

		public void offNotification(string notification, object sender, NotificationHandler handler)
		{
			if (subscriptionInfo.ContainsKey(notification))
			{
				var registerInfoList = subscriptionInfo[notification];
				// Walking backwards lets RemoveAt run without skipping the element that slides
				// into the freed index.
				for (int x = registerInfoList.Count - 1; x >= 0; --x)
				{
					// Both the handler and the sender must match. A subscription registered with a
					// null sender is removed only when null is passed here.
					if (registerInfoList[x].handler == handler && registerInfoList[x].sender == sender)
					{
						registerInfoList.RemoveAt(x);
					}
				}
			}

		}

		


		public void offNotification(string notification, NotificationHandler handler)
		{
			if (subscriptionInfo.ContainsKey(notification))
			{
				var registerInfoList = subscriptionInfo[notification];

				for (int x = registerInfoList.Count - 1; x >= 0; --x)
				{
					if (registerInfoList[x].handler == handler)
					{
						registerInfoList.RemoveAt(x);
					}
				}
			}

		}


		/// <summary>
		/// Removes the handler under every notification name but leaves any emptied lists under
		/// their keys.
		/// </summary>
		public void offNotification(NotificationHandler handler)
		{
			foreach (var pair in subscriptionInfo)
			{
				var registerInfoList = pair.Value;
				for (int x = registerInfoList.Count - 1; x >= 0; --x)
				{
					if (registerInfoList[x].handler == handler)
					{
						registerInfoList.RemoveAt(x);
					}
				}
				
			}
		}

		public void offNotification(string notification)
		{
			if (subscriptionInfo.ContainsKey(notification))
			{
				subscriptionInfo[notification].Clear();
				subscriptionInfo.Remove(notification);
			}

		}

		/// <summary>
		/// Clears each list before dropping all keys, leaving the center with no subscriptions.
		/// </summary>
		public void offNotifications()
		{
			//此时键“notification”仍然存在

			foreach (var pair in subscriptionInfo)
			{
				pair.Value.Clear();
			}
			subscriptionInfo.Clear();
		}

		

		~NotificationCenter()
		{
			subscriptionInfo.Clear();
		}

	}
}
