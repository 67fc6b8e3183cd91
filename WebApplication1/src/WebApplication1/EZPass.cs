/*
 * Builds and checks license tokens that carry start and end dates, a license count and a system
 * ID. The fields are joined with dashes, written twice around a colon and shifted by Encript using
 * a random width from 11 to 35. That width is stored as the token's first character, and a
 * readable summary follows a '*'. Decode reverses this with Decript and Parse and accepts the
 * token only when both copies agree.
 */
using System;
namespace System1
{
	/// <summary>
	/// Create and parse electronic password.
	/// </summary>
	public class EZPass
	{
        // A password contains the information about start date, end date
        // number of licenses, and the ID of the system.
        //
        // Encrypt and decrypt are two methods used to encrypt and decrypt
        // the object.
		
		protected static readonly int offset = 23;
		/// <summary>
		/// Added to the random width to form the prefix character, so widths 11 to 35 become codes
		/// 97 to 121, 'a' to 'y'.
		/// </summary>
		protected static readonly int offset1 = 86;
      
        public string _sStartDate;
        public string _sEndDate;
        public string _sLicenses;
        public string _sSystemId;
        public DateTime _begin;
        public DateTime _end;

        public EZPass()
        {
        }

        /// <summary>
        /// CreateEZPass 
        /// </summary>
        public static string CreateEZPass(string start, string end, string licenses, string systemId)
        {
            // Both dates must pass IsDateValid and start must not be later than end; otherwise a
            // plain Exception is thrown.
            bool s = Utilities.IsDateValid(start);
            bool e = Utilities.IsDateValid(end);

            if (!s || !e)
            {
                throw new Exception();
            }

            DateTime begin = Utilities.ConvertDT(start);
            DateTime endT = Utilities.ConvertDT(end);
            if (begin > endT)
            {
                throw new Exception();
            }

            string password;

            // Generate a random (int) between 11-35; the password is encrypted
            // according to this method

            Random x = new Random((int)DateTime.Now.Ticks);
            // The upper bound of Next is exclusive, so the width is 11 to 35; a width of 20 gives
            // prefix code 106, 'j'.
            int count = x.Next(11, 36);

            char prefix = (char)(count + offset1);

            // Fields must not contain '-', ':' or '*', because Parse splits on '-', Decode splits
            // on ':' after decryption and on '*' before it.
            password = start + " - " + end + " - " + licenses + " - " + systemId
                + " : " + start + " - " + end + " - " + licenses + " - " + systemId;
			

            password = prefix + Encript(password, count);
            string pwd = password;
            // Decode checks only the text before '*'; the summary after it is plain text.
            password = pwd + " * L = " + licenses + "; D = " + start + " : "
                + end + "; ID = " + systemId;

            return password;
        }

        /// <summary>
        /// Takes a plain "start - end - licenses - id" string and returns a new token, or "Wrong
        /// format" if Parse throws; the parsed fields stay on this instance.
        /// </summary>
        public string Encode(string str)
        {
            string pwd;
            try
            {
                Random x = new Random((int)DateTime.Now.Ticks);
                int count = x.Next(11, 36);
                char prefix = (char)(count + offset1);

                str = str.Trim();

                Parse(str);

                pwd = _sStartDate + " - " + _sEndDate + " - " + _sLicenses + " - " + _sSystemId
                    + " : " + _sStartDate + " - " + _sEndDate + " - " + _sLicenses + " - " + _sSystemId;

                pwd = prefix + Encript(pwd, count);

                string pd = pwd;
                pwd = pd + " * L = " + _sLicenses + "; D = " + _sStartDate + " : "
                    + _sEndDate + "; ID = " + _sSystemId;

            }
            catch
            {
                pwd = "Wrong format";
            }
            return pwd;
        }

        public virtual bool Decode(string str)
        {
            bool ret = true;
            try
            {
                str = str.Trim();
                string[] parts = str.Split('*');
                if (parts.Length != 2)
                {
                    throw new Exception();
                }

                string part0 = parts[0].Trim();
                // Recovers the width from the prefix, e.g. 'j' (106) minus 86 gives 20.
                int offset = part0[0] - offset1;
                part0 = part0.Substring(1, part0.Length - 1);
                string info = Decript(part0, offset);
                string[] info1 = info.Split(':');
                if (info1.Length != 2)
                {
                    throw new Exception();
                }

                // Parse fills this instance from the first copy, and the second copy is parsed
                // into a separate object. All four fields must match, so a change to only one copy
                // fails; any exception also gives false.
                Parse(info1[0]);
                EZPass ez = new EZPass();
                ez.Parse(info1[1]);

                ret = (_sStartDate == ez._sStartDate) && (_sEndDate == ez._sEndDate) &&
                    (_sLicenses == ez._sLicenses) && (_sSystemId == ez._sSystemId);


            }
            catch
            {
                ret = false;
            }


            return ret;
        }


        /// <summary>
        /// Encrypt the string, the width is used so that you do not need to see the same
        /// strings in two different positions ( for example, ABCABC ).
        /// </summary>
        /// <param name="str"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string Encript(string str, int width)
        {

            // Uppercases the input first, so decoded letters come back in uppercase; spaces become
            // commas before the shift.
            string ret = str.ToUpper();
            string data = "";
            char c = '0';

            for (int i = 0; i < ret.Length; i++)
            {
                char ch = ret[i];
                if (ch == ' ')
                {
                    ch = ',';
                }

                // Each code is raised by 23 plus the position modulo the width, so a repeated
                // letter is shifted differently at different positions; with width 20, 'A' (65) at
                // position 0 becomes 88, 'X'.
                int l = ch + offset + i % width;

                // Codes 91 to 96 are moved up to 117 to 122; for example 'D' (68) at position 0
                // gives 91 and is stored as 117, 'u'.
                if (l >= 91 && l <= 96)
                {
                    l = l + 26;
                }

                c = (char)(l);

                data = data + c;
            }

            ret = data;

            return ret;
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="str"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static string Decript(string str, int width)
        {
            string ret = "";
            char c = '0';
            for (int i = 0; i < str.Length; i++)
            {
                int l = str[i];
                // Undoes the move made by Encript: 117 goes back to 91, and subtracting 23 and the
                // position term then gives 'D'.
                if (l >= 117 && l <= 122)
                {
                    l = l - 26;
                }

                c = (char)(l - offset - i % width);

                // Turns commas back into the spaces that Encript replaced.
                if (c == ',')
                {
                    c = ' ';
                }

                ret = ret + c;
            }

            return ret;
        }


        /// <summary>
        /// Expects exactly four dash-separated fields and sets all instance fields. It throws on a
        /// wrong count, an invalid date or a start later than the end, and never returns false.
        /// </summary>
        public virtual bool Parse(string str)
        {
            string[] parts = str.Split('-');
            if (parts.Length != 4)
            {
                throw new Exception();
            }

            string sStart = parts[0].Trim();
            string sEnd = parts[1].Trim();

            _sLicenses = parts[2].Trim();
            _sSystemId = parts[3].Trim();

            // Each date must split into exactly three slash-separated parts before IsDateValid
            // checks the values.
            string[] date1 = sStart.Split('/');
            string[] date2 = sEnd.Split('/');

            if (date1.Length != 3 || date2.Length != 3)
            {
                throw new Exception();
            }

            // Sanity check, the date should be ##/##/#### format.
            _sStartDate = sStart.Trim();
            _sEndDate = sEnd.Trim();

            bool s = Utilities.IsDateValid(_sStartDate);
            bool e = Utilities.IsDateValid(_sEndDate);
            if (!s || !e)
            {
                throw new Exception();
            }

            _begin = Utilities.ConvertDT(_sStartDate);
            _end = Utilities.ConvertDT(_sEndDate);


            if (_begin > _end)
            {
                throw new Exception();
            }

            return true;
        }
    }
}
