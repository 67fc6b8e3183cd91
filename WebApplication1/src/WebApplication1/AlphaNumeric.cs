/*
 * Checks, one character at a time, that a string holds only ASCII digits, with dots allowed by
 * IsNumber; both methods stop at the first character that fails.
 */
using System.Web;
namespace System1
{
	/// <summary>
	/// Summary description for AlphaNumeric.
	/// </summary>
	public class AlphaNumeric
	{
        public AlphaNumeric()
		{
		}

        /// <summary>
        /// Accepts any mix of digits and dots, so "1.2.3" and "." pass, and an empty string returns
        /// true because the loop never runs.
        /// </summary>
        public static bool IsNumber(string str)
        {
            bool ret = true;

            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                if (ch >= '0' && ch <= '9')
                {

                }
                else if (ch == '.')
                {

                }
                else
                {
                    ret = false;
                    break;
                }

            }

            return ret;
        }

        /// <summary>
        /// Digits only, with no sign or dot allowed; empty input also returns true.
        /// </summary>
        public static bool IsWholeNumber(string str)
        {
            bool ret = true;

            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                if (ch >= '0' && ch <= '9')
                {

                }
                else
                {
                    ret = false;
                    break;
                }

            }

            return ret;
        }
	}
}
