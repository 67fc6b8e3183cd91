/*
 * Cuts the DataSet table named "Table" down to one page of rows and wraps it in XML with page
 * navigation. CreateXml clamps the requested page and removes every other row from the caller's
 * DataSet. It then writes the totals, the GetCustomXml fields, previous and next set links and the
 * current set's page numbers through one XmlFormatter, so the indentation follows the nesting.
 */
using System;
using System.Data;
using System.Collections;

namespace System1
{
    /// <summary>
    /// Summary description for PageDivider.
    /// </summary>
    public class PageDivider
    {
        private int pages_per_set = 10;
        private int page_size = 20;

        public PageDivider()
        {
            // Both settings must be positive numbers by the time CreateXml runs; a missing setting
            // converts to 0, and non-numeric text throws here.
            page_size = Convert.ToInt32(Config.Settings["PageSize"]);
            pages_per_set = Convert.ToInt32(Config.Settings["PagesPerSet"]);
        }

        public PageDivider(int columns)
        {
            // Multiplies the page size by the column count, e.g. PageSize 20 and 3 columns give 60
            // rows per page.
            page_size = Convert.ToInt32(Config.Settings["PageSize"]) * columns;
            pages_per_set = Convert.ToInt32(Config.Settings["PagesPerSet"]);
        }

        public int PageSize
        {
            set { page_size = value; }

        }

        public int PagesPerSet
        {
            set { pages_per_set = value; }
        }

        public virtual string GetCustomXml(XmlFormatter ft, SortedList map)
        {
            string ret = "";
            foreach (string key in map.Keys)
            {
                // Every value in the map must be a string or the cast throws; keys come out in
                // sorted order.
                string value = (string)map[key];
                ret = ret + ft.beginTag(key, false);
                ret = ret + value + ft.endTag(key, false);
            }
            return ret;
        }

        public string CreateXml(DataSet ds, SortedList map)
        {
            string sCurPage = (string)map["Page"];

            // The number of total items
            int Total = ds.Tables["Table"].Rows.Count;

            // The number of pages
            int Pages = (Total + (page_size - 1)) / page_size;

            // Correct the current page
            int CurrentPage = System.Convert.ToInt32(sCurPage); //First Page by default
            // Pages is the row count divided by the page size, rounded up: 45 rows at 20 per page
            // give 3 pages. A missing "Page" entry converts to 0 and is clamped to page 1;
            // non-numeric text throws.
            if (CurrentPage < 1)
            {
                CurrentPage = 1;
            }
            // With no rows Pages is 0, so this drops CurrentPage to 0 after the first clamp.
            if (CurrentPage > Pages)
            {
                CurrentPage = Pages;
            }

            // The start index
            int start = (CurrentPage - 1) * page_size + 1;

            // The end index
            int end = CurrentPage * page_size;

            // Page 2 at 20 rows per page keeps zero-based rows 20 to 39; going backward keeps
            // RemoveAt from shifting rows that have not been checked yet.
            for (int i = Total - 1; i >= 0; i--)
            {
                if (i < start - 1 || i > end - 1)
                {
                    ds.Tables["Table"].Rows.RemoveAt(i);
                }
            }

            // Start and end of the set that current page belongs to
            int iSet = (CurrentPage + pages_per_set - 1) / pages_per_set;
            // iSet and Sets round up the same way: with 10 pages per set, page 13 is in set 2, and
            // 25 pages make 3 sets.
            int Sets = (Pages + pages_per_set - 1) / pages_per_set;
            XmlFormatter ft = new XmlFormatter();
            string ret = ft.beginTag("ItemRoot", true);
            ret = ret + ft.beginTag("TotalItems", false);
            ret = ret + Total + ft.endTag("TotalItems", false);

            // TotalItems counts the rows before trimming, NumItems counts them after.
            int num =  ds.Tables["Table"].Rows.Count;
            ret = ret + ft.beginTag("NumItems", false);
            ret = ret + num + ft.endTag("NumItems", false);

           
            // Fill in others
            ret = ret + GetCustomXml(ft, map);
            // Page navigation
            ret = ret + ft.beginTag("PageList", true);
            ret = ret + ft.beginTag("TotalPages", false);
            ret = ret + Pages.ToString() + ft.endTag("TotalPages", false);
            ret = ret + ft.beginTag("CurPage", false);
            ret = ret + CurrentPage + ft.endTag("CurPage", false);

            // Calculate previous and next set : start / end 
            if (iSet > 1)
            {
                // There is a previous set
                int previous = (iSet - 1) * pages_per_set;
                // Points to the last page of the previous set, page 10 when on set 2.
                ret = ret + ft.beginTag("Previous", false);
                ret = ret + previous.ToString();
                ret = ret + ft.endTag("Previous", false);

            }
            else
            {
                ret = ret + ft.beginTag("Previous", false);
                ret = ret + "NO";
                ret = ret + ft.endTag("Previous", false);
            }

            if (iSet < Sets)
            {
                // There is a next set
                int next = iSet * pages_per_set +1;
                // Points to the first page of the next set, page 21 from set 2, and also carries
                // that number as a name attribute.
                ret = ret + ft.beginTag("Next", false, next.ToString());
                ret = ret + next.ToString();
                ret = ret + ft.endTag("Next", false);
            }
            else
            {
                ret = ret + ft.beginTag("Next", false);
                ret = ret + "NO";
                ret = ret + ft.endTag("Next", false);
            }

            ret = ret + ft.beginTag("Page", true);

            // Lists the current set's pages, capped at the last page: set 3 of 25 pages lists
            // pages 21 to 25.
            for (int i = Math.Max((iSet - 1) * pages_per_set + 1, 1); i <= Math.Min(iSet * pages_per_set, Pages); i++) 
            {
                ret = ret + ft.beginTag("number", false, i.ToString());
                ret = ret + i.ToString();
                ret = ret + ft.endTag("number", false);
            }

            ret = ret + ft.endTag("Page", true);

            ret = ret + ft.endTag("PageList", true);
           
            // Real items
            ret = ret + ds.GetXml();
            // Closes the root tag opened at the start, which brings the formatter's level back to
            // zero.
            ret = ret + ft.endTag("ItemRoot", false);


            return ret;

        }
    }
}
