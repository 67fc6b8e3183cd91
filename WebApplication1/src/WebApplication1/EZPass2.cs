/*
 * Extends the license token with a machine count, a product name and a version, giving seven
 * dash-separated fields written twice around a colon. The encoding, the width prefix and the
 * Decript step come from the base class. This class adds a seven-field Parse, a Decode that
 * compares all seven fields, and Token and ReadToken, which rebuild a token from the fields left
 * by an earlier Parse or Decode.
 */
using System;
using System.Globalization;
namespace System1
{
	/// <summary>
	/// Create and parse electronic password.
	/// </summary>
	public class EZPass2 : EZPass
	{
       

        /// <summary>
        /// Set only by Parse; Token is built from these and from the inherited fields.
        /// </summary>
        public string _sMachines;
        public string _sProduct;
        public string _sVersion;

        /// <summary>
        /// Encodes the following : sStartDate, sEndDate, iLicenses, iSystemId,
        /// iMachines.
        /// </summary>
        /// <returns>The token</returns>
        public string Token
        {
            get 
            { 
                // Each read uses a new random width, so two reads normally give different tokens;
                // missing or invalid dates make it throw.
                string ret = CreateEZPass(_sStartDate, _sEndDate, _sLicenses, _sSystemId,
                    _sMachines, _sProduct, _sVersion);
                return ret;
            }
        }
     
        /// <summary>
        /// ReadToken returns the portion of the Token to be shown on the screen
        /// which is the last part.
        /// </summary>
        /// <returns></returns>
        public string ReadToken
        {
            get
            {
                // Create the token
                string Token = this.Token;
                // Returns the text after '*', including its leading space, e.g. " N = name; V =
                // version; ...".
                string[] list = Token.Split('*');
                return list[1];
            }
        }

        public EZPass2()
        {
        }

        /// <summary>
        /// CreateEZPass 
        /// </summary>
        public static string CreateEZPass(string start, string end, string licenses,
            string systemId, string machines, string name, string version)
        {

            // Same checks as the base CreateEZPass: both dates must be valid and start must not be
            // after end, or a plain Exception is thrown.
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
            int count = x.Next(11, 36);

            char prefix = (char)(count + offset1);

            // The product name comes from the name parameter; like every other field, it must not
            // contain '-', ':' or '*'.
            password = start + " - " + end + " - " + licenses + " - " + systemId
                + " - " + machines + " - " + name + " - " + version
                + " : " + start + " - " + end + " - " + licenses + " - " + systemId
                + " - " + machines + " - " + name + " - " + version;

            // The width is stored as the prefix so that Decode can recover it without a separate
            // key.
            password = prefix + Encript(password, count);
            string pwd = password;

            // The summary lists the fields in a different order from the encrypted part; only the
            // encrypted part is checked.
            password = pwd + " * N = " + name + "; V = " + version + "; ID = " + systemId 
                + "; M = " + machines + "; L = " + licenses + "; D = " + start + " : "
                + end;

            return password;
        }

        /// <summary>
        /// CreateEZPass with DateTime objects
        /// </summary>
        public static string CreateEZPass(DateTime dtBegin, DateTime dtEnd, string licenses,
            string systemId, string machines, string name, string version)
        {
            // Only the order of the dates is checked here. Both are formatted with the invariant
            // short pattern, month/day/year with a four-digit year, which is the order IsDateValid
            // reads.
            if (dtBegin > dtEnd)
            {
                throw new Exception();
            }
            string start = dtBegin.ToString("d", DateTimeFormatInfo.InvariantInfo);
            string end = dtEnd.ToString("d", DateTimeFormatInfo.InvariantInfo);

            string password;

            // Generate a random (int) between 11-35; the password is encrypted
            // according to this method

            Random x = new Random((int)DateTime.Now.Ticks);
            int count = x.Next(11, 36);

            char prefix = (char)(count + offset1);

            password = start + " - " + end + " - " + licenses + " - " + systemId
                + " - " + machines + " - " + name + " - " + version
                + " : " + start + " - " + end + " - " + licenses + " - " + systemId
                + " - " + machines + " - " + name + " - " + version;

            password = prefix + Encript(password, count);
            string pwd = password;

            password = pwd + " * N = " + name + "; V = " + version + "; ID = " + systemId 
                + "; M = " + machines + "; L = " + licenses + "; D = " + start + " : "
                + end;

            return password;
        }
        /// <summary>
        /// Decode the token
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool Decode(string str)
        {
            // Declared without override, so a call through an EZPass reference reaches the base
            // Decode instead.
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
                int offset = part0[0] - offset1;
                part0 = part0.Substring(1, part0.Length - 1);
                string info = Decript(part0, offset);
                string[] info1 = info.Split(':');
                if (info1.Length != 2)
                {
                    throw new Exception();
                }

                Parse(info1[0]);
                EZPass2 ez = new EZPass2();
                ez.Parse(info1[1]);

                // All seven fields must match between the two copies; any exception during
                // splitting, decryption or parsing gives false.
                ret = (_sStartDate == ez._sStartDate) && (_sEndDate == ez._sEndDate)
                    && (_sLicenses == ez._sLicenses) && (_sSystemId == ez._sSystemId) 
                    && (_sMachines == ez._sMachines) && (_sProduct == ez._sProduct)
                    && (_sVersion == ez._sVersion);


            }
            catch
            {
                ret = false;
            }


            return ret;
        }

        /// <summary>
        /// Overrides the base Parse, so base methods that call Parse on an EZPass2, such as Encode,
        /// also expect seven fields.
        /// </summary>
        public override bool Parse(string str)
        {
            string[] parts = str.Split('-');
            // Exactly seven dash fields are needed; a hyphen inside a name or version changes the
            // count and throws.
            if (parts.Length != 7)
            {
                throw new Exception();
            }

            string sStart = parts[0].Trim();
            string sEnd = parts[1].Trim();

            _sLicenses = parts[2].Trim();
            _sSystemId = parts[3].Trim();
            _sMachines = parts[4].Trim();
            _sProduct = parts[5].Trim();
            _sVersion = parts[6].Trim();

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
