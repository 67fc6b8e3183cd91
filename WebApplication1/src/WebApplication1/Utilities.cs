/*
 * Shared helpers: random names, temporary-user detection, parsing of the slash-separated dates
 * used by the license token classes, number checks, and tab-separated export of a DataSet.
 */
using System;
using System.Data;

namespace System1
{
    /// <summary>
    /// Summary description for Utilities.
    /// </summary>
    public class Utilities
    {
        public Utilities()
        {
        }

        public static string  RandomName()
        {
            // Seeded from the clock, so calls made in the same tick return the same name; results
            // are 10-digit numbers from 1000000000 to 1999999999.
            Random x = new Random((int)DateTime.Now.Ticks);
            string name = x.Next(1000000000, 2000000000).ToString();
            return name;
        }

        public static bool IsTempUser(string userId)
        {
            string[] parts = userId.Split('_');
            // Split always yields at least one part, so this tests the text before the first
            // underscore: "TempSession_5" and "TempSession" both return true.
            if (parts.Length > 0 && parts[0] == "TempSession")
            {
                return true;
            }
            return false;
        }

        public static bool IsDateValid(string date)
        {
            // Date has a format of ##/##/####
            string[] parts = date.Split('/');
            try
            {
                // Fewer than three parts cause an index error that is caught below; extra parts
                // are ignored, and the year must be exactly four characters long.
                if (parts[2].Length != 4)
                {
                    throw new ArgumentOutOfRangeException();
                }

                int year = Convert.ToInt32(parts[2]);
                int month = Convert.ToInt32(parts[1]);
                int day = Convert.ToInt32(parts[0]);
                // The first field is passed as the month and the second as the day, so the input
                // is read as month/day/year; an impossible date throws and the method returns
                // false.
                DateTime d = new DateTime(year, day, month);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static DateTime ConvertDT(string date)
        {
            // This is the backup date
            DateTime d = new DateTime(2000, 1, 1);
            // Date has a format of ##/##/####
            string[] parts = date.Split('/');
            try
            {
                if (parts[2].Length != 4)
                {
                    throw new ArgumentOutOfRangeException();
                }

                int year = Convert.ToInt32(parts[2]);
                int month = Convert.ToInt32(parts[1]);
                int day = Convert.ToInt32(parts[0]);
                // Reads the date the same way as IsDateValid but returns the preset backup date on
                // any failure, so callers check IsDateValid first to tell a failure from a real
                // date.
                d = new DateTime(year, day, month);
            }
            catch
            {
                return d;
            }

            return d;
        }
    
        public static bool IsInteger(string text)
        {
            try
            {
                // A null string converts to 0, so null counts as an integer.
                System.Convert.ToInt32(text);
            }
            catch
            {
                return false;
            }

            return true;

        }

        public static bool IsDecimal(string text)
        {
            try
            {
                // Parsed with the current culture's number format; null also passes.
                System.Convert.ToDecimal(text);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Convert the given dataset into an Excel format.
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string ConvertToXLS(DataSet ds)
        {
            System.String data = "";

            // Exports only the first table: a header row of column names, then one line per row,
            // with cells separated by tabs and each line ended by CRLF.
            DataTable table = ds.Tables[0];
            for(int j = 0; j < table.Columns.Count; j++)
            {
                if (j == 0)
                {
                    data = data + table.Columns[j].ColumnName;
                }
                else
                {
                    data = data + "\t" + table.Columns[j].ColumnName;
                }
            }
            data += "\r\n"; 



            for(int i = 0; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                for(int j = 0; j < table.Columns.Count; j++)
                {	
                    object o = row[j];
                    if ( j == 0)
                    {
                        // DBNull values become empty cells through ToString.
                        data += o.ToString();
                    }
                    else
                    {
                        data = data + "\t" + o.ToString();
                    }
                }
                data += "\r\n"; 
            }


            return data;
        }


    }
}
