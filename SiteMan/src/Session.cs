/*
 * Tracks active login sessions under a capacity limit. SessionMap keys Session records by session
 * ID in a SortedList; Login adds or refreshes entries and Logout removes them. When the map is
 * full, a new ID gets in only if a session idle for more than five minutes can be evicted.
 */
namespace SiteMan 
{
	using System;
	using System.Collections;

	public class Session
	{
		public string sessionId;
		public DateTime accessTime;

		public Session(string id, DateTime time)
		{
			this.sessionId = id;
			this.accessTime = time;
		}

	}

	public class SessionMap
	{
		private int upperBound;
		private SortedList sessions;
		public SessionMap(int upperBound)
		{
			this.upperBound = upperBound;
			sessions = new SortedList();
		}

		public int Count
		{
			get
			{
				return sessions.Count;
			}
		}

		public bool Exist(string id)
		{
			object obj = sessions[id];
			return (obj != null);
		}

		/// <summary>
		/// add a session
		/// </summary>
		/// <param name="id"></param>
		/// <param name="time"></param>
		/// <returns>true if successful, false else</returns>
		public bool Add(string id, DateTime time)
		{
			bool bFlag = false;
			Session session = (Session)sessions[id];
			if (session != null)
			{
				session.accessTime = time;
				bFlag = true;
			}
			else
			{
				bool bRemove = true;
				// With upperBound 0 the empty map has nothing to evict, so every new ID is
				// refused.
				if (Count >= upperBound)
				{
					bRemove = Remove();
				}

				if (bRemove == true)
				{
					sessions.Add(id, new Session(id, time));
					bFlag = true;
				}
			}

			return bFlag;
		}

		public void UpdateTime(string id, DateTime time)
		{
			Session session = (Session)sessions[id];
			if (session != null)
				session.accessTime = time;
		}

		/// <summary>
		/// remove a session
		/// </summary>
		/// <param name="id"></param>
		public void Remove(string id)
		{
			sessions.Remove(id);
		}

		/// <summary>
		/// remove a session over 5 minutes
		/// </summary>
		/// <returns></returns>
		private bool Remove()
		{
			bool bFlag = false;
			string key = null;

			DateTime earliest = System.DateTime.Now;
			bool bFirst = true;
			
			DateTime now = System.DateTime.Now;
			foreach (string k in sessions.Keys)
			{
				Session session = (Session)sessions[k];
				if (bFirst )
				{
					earliest = session.accessTime;
					bFirst = false;
				}

				TimeSpan span = now - session.accessTime;
				// Picks the oldest access time among sessions idle for over five minutes, e.g.
				// with sessions last used 10 and 2 minutes ago, the 10-minute one is removed.
				if (earliest >= session.accessTime &&
					span.TotalMinutes > 5)
				{
					earliest = session.accessTime;
					key = k;
					bFlag = true;
				}
			}

			if (bFlag)
				sessions.Remove(key);
			return bFlag;
		}
	}
}
