/*
 * Reads the host part and the first path segment from a request URI.
 */
using System;


namespace System1
{
	/// <summary>
	/// Use the URI.
	/// </summary>
	public class URL
	{
        public Uri m_uri;

        public URL(Uri uri)
        {
            m_uri = uri;
        }

        public string Domain
        {
            get
            {
                // Scheme, host and any port, with no trailing slash.
                string host = m_uri.GetLeftPart(UriPartial.Authority);
                return host;
            }
        }

        public string VirtualDir
        {
            get
            {
                string path = m_uri.AbsolutePath;
                // /uic/WebForm1.aspx
                //  1234

                int index = path.IndexOf('/', 1);
                // A path with only one segment, such as "/WebForm1.aspx", has no second slash and
                // gives an empty string; "/uic/WebForm1.aspx" gives "uic".
                if (index == -1)
                {
                    return "";
                }
                string virDir = path.Substring(1, index - 1);
                return virDir;
            }
        }



    }

}
