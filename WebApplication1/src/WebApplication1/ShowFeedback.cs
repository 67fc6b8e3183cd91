/*
 * Pages a feedback list the same way PageDivider does, with the configured sizes, but writes only
 * the owner's user ID as the custom XML.
 */
using System.Collections;

namespace System1
{
    /// <summary>
    /// Summary description for ShowFeedback.
    /// </summary>
    public class ShowFeedback : PageDivider
    {
        private string _userId;

        public ShowFeedback(string userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// Ignores the map, so "Page" and the other map entries do not appear in the output.
        /// </summary>
        public override string GetCustomXml(XmlFormatter ft, SortedList map)
        {
            string ret = "";

            ret = ret + ft.beginTag("OwnerID", false);
            ret = ret + _userId + ft.endTag("OwnerID", false);

            return ret;
        }
    }
}
