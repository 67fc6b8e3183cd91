/*
 * Works out the licence state for this installation and loads the user list. A per-machine ID is
 * created once and kept in the registry. Proceed first scans the token file for tokens that match
 * that ID and the current date, then asks the web service for a new token, and finally falls back
 * to a limited number of start-ups with fixed limits. LoadUsers reads Users.xml into a SortedList
 * keyed by lower-cased name and registers it as Application["UserMap"], recording problems in
 * SystemError.
 */
namespace SiteMan 
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Data;

	internal class Security
	{
		#region Member Variables
		private static string	m_systemId;
		private string			m_configFile;

		/// <summary>
		/// definition of token type
		/// </summary>
		private enum TYPE { DENY, PAID, ADV, NOADV };
		#endregion Member Variables

		#region Construction and Accessor
		static Security()
		{
			// Runs once per application domain, so every Security instance and every SystemID
			// reader share the same ID.
			m_systemId = SystemId();
			System.Diagnostics.Trace.WriteLine("System ID : " + m_systemId);
		}

		public Security(string file)
		{
			m_configFile = file;
		}

		public static string SystemID
		{
			get
			{
				return m_systemId;
			}
		}
		#endregion Construction and Accessor

		#region Private Methods

		/***
		 * assume registry has :
		 * HKEY_LOCAL_MACHINE
		 *		Software
		 *			Microsoft
		 *				Windows
		 *					CurrentVersion
		 *						Explorer
		 *							AppKey
		 *								SystemID : REG_SZ : encoded unique id
		 *								UsageCount : REG_DWORD
		 */
		private static string SystemId()
		{
			string id = "";
			string location = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\AppKey";
			// CreateSubKey opens the key or creates it, so the first start creates it.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(location);
			if (key == null)
			{
				System.Diagnostics.Trace.WriteLine("Unable to access registry");
				// Without registry access a fixed ID is returned and nothing is stored.
				return "123456789";
			}

			// A missing SystemID value reads as "0", which triggers generating a new ID.
			string val = (string)key.GetValue("SystemID", "0");
			if (val == "0")
			{
				string encoded = "";
				val = System1.Utilities.RandomName();
				id = val;
				for (int idx = 0; idx < val.Length; idx++)
				{
					// The stored form shifts each character up by 2, e.g. "ab" is written as "cd";
					// the else branch shifts down by 2 to recover the ID.
					int c = (int)(val[idx]) + 2;
					encoded = encoded + (char)c;
				}

				key.SetValue("SystemID", encoded);
			}
			else
			{
				for (int idx = 0; idx < val.Length; idx++)
				{
					int c = (int)(val[idx]) - 2;
					id = id + (char)c;
				}
			}
			
			key.Close();
			return id;
		}

		#endregion Private Methods

		#region Public Methods
		/// <summary>
		/// get a token from server 
		/// </summary>
		/// <param name="licenses"></param>
		/// <param name="machines"></param>
		/// <returns></returns>
		public string Authenticate(out int licenses, out int machines)
		{
			licenses = 0;
			machines = 0;
			string type = "";
			string token = "0";
			bool bAuthenticated = true;

			// Get a token from server
			try
			{
				WebService webService = new WebService();
				// A service failure leaves type empty, which Proceed treats as having no token.
				type = webService.AuthenticateEx(m_systemId, out token);
				System.Diagnostics.Trace.WriteLine("Acquired token with type : " + type);
			}
			catch 
			{
				bAuthenticated = false;
				System.Diagnostics.Trace.WriteLine("Failed to get a new token over the Internet");
			}

			// Only an accepted token is decoded for its limits and saved to the token file, so
			// IsTokenValid can find it on the next start.
			if (bAuthenticated == true && type != "" && type != "deny")
			{
				// Parse the token
				System1.EZPass2 pass = new System1.EZPass2();
				pass.Decode(token);
				licenses = System.Convert.ToInt32(pass._sLicenses);
				machines = System.Convert.ToInt32(pass._sMachines);
				FileStream fs = null;
				StreamWriter writer = null;

				try
				{
					// Save the token over file
					fs = new FileStream(m_configFile, FileMode.OpenOrCreate, FileAccess.Write);
					writer = new StreamWriter(fs);

					writer.WriteLine(token);
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Failed to save token");
				}
				finally
				{
					if (writer != null)
						writer.Close();

					if (fs != null)
						fs.Close();
				}
			}

			return type;
		}

		/// <summary>
		/// check if the token in file is valid
		/// </summary>
		/// <param name="licenses"></param>
		/// <param name="machines"></param>
		/// <returns></returns>
		public bool IsTokenValid(out string type, out int licenses, out int machines)
		{
			string typeString = "";
			licenses = 0;
			machines = 0;
			bool bFound = false;

			FileStream fs = null;
			StreamReader reader = null;

			try
			{
				fs = new FileStream(m_configFile, FileMode.Open, FileAccess.Read);
				reader = new StreamReader(fs);
				System1.EZPass2 pass = new System1.EZPass2();
				DateTime now = System.DateTime.Now;
				// Tokens are accepted from two days before their start until three days after
				// their end.
				TimeSpan validTimeSpan = new TimeSpan(2, 0, 0, 0);
				TimeSpan expireTimeSpan = new TimeSpan(3, 0, 0, 0);
				int totalLicenses = 0;
				licenses = 0;
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 ||
						line[0] == '#')		// comment
						continue;

					bool bResult = pass.Decode(line);
					// A line counts only if it decodes, its product contains "1111" and it was
					// issued for this system ID.
					if (bResult &&
						(pass._sProduct.ToLower().IndexOf("1111") != -1) &&
						m_systemId == pass._sSystemId &&
						now >= (pass._begin - validTimeSpan) &&
						now <= (pass._end + expireTimeSpan))
					{
						// Limits add up over all valid lines, e.g. two tokens with 5 and 10
						// licences give 15; the type comes from the last valid line.
						totalLicenses += Convert.ToInt32(pass._sLicenses);
						machines += Convert.ToInt32(pass._sMachines);
						licenses = totalLicenses;
						bFound = true;
						// The version number maps to TYPE by position: 0 DENY, 1 PAID, 2 ADV, 3
						// NOADV; ToString gives the upper-case name.
						TYPE t = (TYPE)(Convert.ToInt32(pass._sVersion));
						typeString = t.ToString();
						System.Diagnostics.Trace.WriteLine("valid token found");
					}
				}
			}
			catch
			{
				// A missing file or any other error ends the scan; whatever was summed before that
				// stays in the outputs.
				System.Diagnostics.Trace.WriteLine("Failed to get tokens");
			}
			finally
			{
				if (reader != null)
					reader.Close();

				if (fs != null)
					fs.Close();
			}

			
			type = typeString;
			return bFound;
		}

		/// <summary>
		/// check the token in file first, if it's invalid, we 
		/// will get a new token from server
		/// </summary>
		/// <param name="licenses"></param>
		/// <param name="machines"></param>
		/// <returns></returns>
		public string Proceed(out int licenses, out int machines)
		{
			string type = "";
			bool bValid = IsTokenValid(out type, out licenses, out machines);
			if (bValid == false)
			{
				System.Diagnostics.Trace.WriteLine("The token in the file is invalid. Get a token over the Internet");
				// Authenticate's result is lower-cased; an empty string means the service gave no
				// usable answer.
				type = Authenticate(out licenses, out machines).ToLower();
				if (type.Length == 0)
				{
					string location = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\AppKey";
					Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(location);
					if (key != null)
					{
						int usageCount = (int)key.GetValue("UsageCount", 0);
						// Without a token, each start-up while UsageCount is below 30 grants
						// "noadv" with 100 licences and 100 machines and increments the count;
						// e.g. at 29 it grants and stores 30, after which type stays empty.
						if (usageCount < 30)
						{
							type = "noadv";
							licenses = 100;
							machines = 100;
							usageCount++;
							key.SetValue("UsageCount", usageCount);
						}
					}
				}
			}
			else
			{
				System.Diagnostics.Trace.WriteLine("The token in the file is valid. Token type : " + type);
			}

			return type;
		}
		#endregion Public Methods

		#region Users Methods
		/// <summary>
		/// return the name of user lookup file. The name is from AppSetting
		/// section. If there is no entry, return the default name.
		/// </summary>
		/// <returns></returns>
		private static string GetFileName(Global app, string defaultFileName)
		{
			string fileName = System.Configuration.ConfigurationSettings.AppSettings["UserFilePath"];
			string file = "";
			bool bFileExist = false;
			// When UserFilePath is set, Users.xml must exist in that directory, or SystemError is
			// set and null is returned; otherwise the caller's default path is used.
			if (fileName != null)
			{
				fileName = fileName.Trim();
				// append '\' if it does not exist
				if (fileName[fileName.Length - 1] != '\\')
					fileName += '\\';

				file = fileName + "Users.xml";
				bFileExist = File.Exists(file);
				if (bFileExist == false)
				{
					app.Application["SystemError"] = "Error: The file " + file + " is not exist.";
					System.Diagnostics.Trace.WriteLine("Can not find : " + file);
					return null;
				}
			}
			else
				file = defaultFileName;

			return file;
		}

		/// <summary>
		/// return a hashtable which maps the account name to user's information.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static SortedList LoadUsers(Global app, string fileName)
		{
			fileName = GetFileName(app, fileName);
			System.Diagnostics.Trace.WriteLine("The User file : " + fileName);
			// Without a file an empty map is still registered, so readers of UserMap get an empty
			// list.
			if (fileName == null)
			{
				app.Application["UserMap"] = new SortedList();	// regist the user map
				return (SortedList)app.Application["UserMap"];
			}

			DataSet ds = new DataSet();
			StreamReader reader = null;
			try
			{
				reader = new StreamReader(fileName);
				ds.ReadXml(reader);
			}
			catch
			{
				app.Application["SystemError"] = new ErrorMessage("Unable to access " + fileName);
				System.Diagnostics.Trace.WriteLine("Failed to load users");
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			DataTable table = ds.Tables.Count != 0 ? ds.Tables[0] : new DataTable();
			char[] trim = {'\t', '\n', ' ', '\r'};
			SortedList users = new SortedList();
			app.Application["UserMap"] = users;	// regist the user map
			// Missing columns are added so the lookups below return DBNull, which "as string"
			// turns into null and which is then reported as a format error.
			foreach (string column in new string[] {"Name", "Password", "Dir", "AccessRight"})
				if (!table.Columns.Contains(column))
					table.Columns.Add(column);	// a missing field reads as null
			foreach (DataRow row in table.Rows)
			{
				// get the name
				string name = row["Name"] as string;
				string password = row["Password"] as string;
				string dir = row["Dir"] as string;
				string right = row["AccessRight"] as string;
				if (name == null ||
					password == null ||
					dir == null ||
					right == null)
				{
					app.Application["SystemError"] = new ErrorMessage("Invalid format in " + fileName);
					System.Diagnostics.Trace.WriteLine("User file format is incorrect");
					// Stops at the first incomplete row; users added before it stay in the map.
					break;
				}

				// convert the path to uniform
				string path = dir.Trim(trim);
				// Dir is made to start with a backslash and lose its trailing ones, e.g. "docs\"
				// becomes "\docs", and an empty Dir ends up empty.
				if (path.Length == 0 || path[0] != '\\')
					path = "\\" + path;
				if (path[path.Length - 1] == '\\')
					path = path.TrimEnd(new char[] {'\\'});

				name = name.Trim(trim).ToLower();
				User usr = new User(name, password.Trim(trim), path, right.Trim(trim).ToLower());
				// Assigning through the indexer means a later row with the same name replaces an
				// earlier one.
				users[name] = usr;
			}

			return users;
		}
		#endregion Users Methods
	}
}
