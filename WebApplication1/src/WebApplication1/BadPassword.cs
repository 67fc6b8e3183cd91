/*
 * Counts failed password attempts for one user and forgets them after ten minutes without a new
 * failure; the increment operator records each failure and its time.
 */
using System;
using System.Web;
namespace System1
{
	/// <summary>
	/// Summary description for BadPassword.
	/// </summary>
	public class BadPassword
	{
		private int count;
		private DateTime timeStamp = DateTime.Now;

        public BadPassword()
		{
			count = 0;
		}

		public BadPassword(int i)
		{
			count = i;
		}

        public static BadPassword Create()
        {
            BadPassword ret = new BadPassword();
            return ret;
        }

        public void Reset()
        {
            count = 0;
        }

		public int Count
		{
			get 
			{
				DateTime current = DateTime.Now;
				TimeSpan d = current - timeStamp;
				// The window is measured from the last increment, or from construction if there
				// was none.
				if (d.TotalMinutes > 10)
				{
					count = 0;
				}
				return count;
			}
		} 



		/// <summary>
		/// Changes and returns the same instance, so any stored reference sees the new count.
		/// </summary>
		public static BadPassword operator++(BadPassword i)
		{
			i.count++;
			i.timeStamp = DateTime.Now;
			return i;
		}


	}
}
