using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Diagnostics;

namespace System1
{
	/// <summary>
	/// Summary description for Config.
	/// </summary>
	public class Config
	{
        /// <summary>
        /// Get custom configurations
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string this[string name]
        {
            set
            {
                Settings[name] = value;
            }
            get
            {
                return Settings[name];
            }
        }

        /// <summary>
        /// Set only by the constructor; Mail reads it when it is first used, so a Config must be
        /// built before then.
        /// </summary>
        public static string _sitePath;
        
        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="path"> the full path name of the current web site</param>
        /// <param name="virDir"> the virtual directory of the current web site </param>

        public Config(string path, string virDir)
        {

            Trace.WriteLine(" involve static constructor in config");
            Trace.Flush();
            // Both are lowercased so the match is case-insensitive.
            path = path.ToLower();
            virDir = virDir.ToLower();
            int index = path.IndexOf(virDir);
            Trace.WriteLine("The index is : " + index);
            Trace.Flush();

            // Root is everything before the first occurrence of virDir. "c:\web\shop\bin\" with
            // "shop" gives "c:\web\shop\", but "c:\shopping\shop\" gives "c:\shop\". If virDir is
            // not found, the index is -1 and Substring throws.
            string root = path.Substring(0, index);

            // The sitePath;
            _sitePath = root + virDir + "\\";
            string config = _sitePath + "System\\Config.txt";
            Trace.WriteLine("The full path of the config file is : " + config);
            Trace.Flush();
            // Start reading config "key:value" from config file;
            StreamReader reader = new StreamReader(config);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                // A '#' anywhere skips the whole line.
                if (line.IndexOf('#') == -1 && line.Length != 0)
                {
                    // The value ends at the next ':'. A line without ':' throws on parts[1]. A
                    // repeated key keeps its last value.
                    string[] parts = line.Split(':');
                    string name = parts[0].Trim();
                    string value = parts[1].Trim();
                    Settings[name] = value;
                    Trace.WriteLine(name + " - " + value);
                }

            }

            reader.Close();

            Trace.WriteLine(" Finished reading config file ");
            Trace.Flush();
        }

        static Config()
        {

            Settings = new NameValueCollection();
           
        }

 

        /// <summary>
        /// Custom Configurations
        /// </summary>
        public static NameValueCollection Settings;
	}
}
