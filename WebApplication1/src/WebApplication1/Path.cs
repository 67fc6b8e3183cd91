using System;
using System.Web;

namespace System1
{
	public class Path
	{
        public Path(HttpRequest request)
        {
            m_request = request;
        }


        private HttpRequest m_request;


        public string VirtualDir
        {
            get
            {
                return m_request.ApplicationPath;
            }
        }

        /// <summary>
        /// The parent of the application folder, without a trailing separator.
        /// </summary>
        public string RootPhysicalPath
        {
            get
            {

                // Physical application path could be different from the
                // root physical path, either when the 
                // application is in a nested applcation, or 
                // when the server is serving a badly misconfigured 
                // virtual dir.
               
                string appPath = m_request.PhysicalApplicationPath;

                // Root =  F:\foo\web\music\
                string root = appPath.TrimEnd(System.IO.Path.DirectorySeparatorChar);
                string[] dirs = root.Split(System.IO.Path.DirectorySeparatorChar);
                // Cuts the last folder name off: "F:\foo\web\music\" gives "F:\foo\web".
                string parent = root.Substring(0, root.Length - dirs[dirs.Length - 1].Length);
                return parent.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            }
        }


	}

}
