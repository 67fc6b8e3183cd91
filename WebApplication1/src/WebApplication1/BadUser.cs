/*
 * Keeps one failed-password counter per user name in a sorted list and creates each counter on
 * first lookup; Increment and Count both go through the indexer.
 */
using System.Collections;
namespace System1
{
	public class BadUser
	{
		private SortedList list = new SortedList();

        public static BadUser Create()
        {
            BadUser i = new BadUser();
            return i;
        }

        public int Count(string user)
        {
            BadPassword bad = this[user];
            return bad.Count;
        }

        public void Increment(string user)
        {
            BadPassword count = this[user];
            count++;
        }

        public BadPassword this[string user]
        {
            // Reading an unknown user adds a fresh zero counter, so even a Count query adds an
            // entry to the list.
            get
            {
                BadPassword count  = (BadPassword) list[user];
                if (count == null)
                {
                    count = BadPassword.Create();
                    list.Add(user, count);
                }
              
                return count;
            }
            set
            {
                list[user] = value;
            }
        }
	}
}
