/*
 * Runs one-time start-up for the web application: sets the licence service address, turns the
 * licence token into limits and a token type in Application state, loads the user list and
 * compiles the shared XSLT. Order matters: the service domain must be set before any WebService is
 * created, and the user map must exist before its count is reported. Failures are traced and
 * mostly recorded in Application["SystemError"] rather than thrown, so the login page can show
 * them. For non-paid tokens a timer periodically reports and resets the hit count.
 */
namespace SiteMan 
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.Security;
	using System.IO;
	using System.Security.Policy;
	using System.Xml;
	using System.Xml.Xsl;

	public class Global : System.Web.HttpApplication
	{
		#region Member Variables
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Compiled once at start-up by LoadXsltFile and shared by all requests through this static
		/// field; if loading fails it stays unloaded.
		/// </summary>
		public static XslTransform m_xslt = new XslTransform();
		#endregion Member Variables

		#region Construction
		public Global()
		{
			InitializeComponent();
		}
		#endregion Construction

		#region Event Handlers
		protected void Application_Start(Object sender, EventArgs e)
		{
			SetWebServiceDomain();
			
			System.Diagnostics.Trace.WriteLine("Application Start");

			// Read config parameters
			string configFile = Server.MapPath("System\\Tokens.txt");
			Security security = new Security(configFile);
			int max_Licenses = 0;
			int max_Machines = 0;
			// Proceed returns the token type and fills the licence and machine limits; an empty
			// type means no token could be obtained.
			string typeString = security.Proceed(out max_Licenses, out max_Machines);
			Application["Max_Licenses"] = max_Licenses;
			Application["Max_Machines"] = max_Machines;
			// Stored lower-cased so the checks below compare against "adv" and "paid".
			Application["TokenType"] = typeString.ToLower();
			if (typeString == "deny" || typeString.Length == 0)
			{
				System.Diagnostics.Trace.WriteLine("Token is invalid");
				Application["SystemError"] = "Your token is expired, please contact us to buy a new token";
			}

			// Read user file
			string userFile = Server.MapPath("System\\Users.xml");
			// Fills Application["UserMap"], which UpdateUsers reads below, so this call must come
			// first.
			Security.LoadUsers(this, userFile);

			if (((string)Application["TokenType"]) == "adv")
				DownloadAdvertiseFile();

			if (((string)Application["TokenType"]) != "paid")
			{
				UpdateUsers();
				UpdateHitCount();
			}

			LoadXsltFile();
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
		}

		protected void Session_End(Object sender, EventArgs e)
		{
		}

		protected void Application_End(Object sender, EventArgs e)
		{
		}
		#endregion Event Handlers

		#region Private Methods
		private void SetWebServiceDomain()
		{
			string domain = System.Configuration.ConfigurationSettings.AppSettings["Domain"];
			// An absent or empty Domain setting leaves WebService on its default URL.
			if (domain != null && domain.Length != 0)
				WebService.Domain = domain;
		}

		private void LoadXsltFile()
		{
			string xsltFile = "";
			bool bSuccess = true;
			try
			{
				// Get file from resource
				System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("Siteman");
				// A resource failure sets SystemError, which blocks logins; an XSLT parse failure
				// below is only traced.
				Stream stream = assembly.GetManifestResourceStream("SiteMan.Browse.xslt");
				StreamReader reader = new StreamReader(stream);
				xsltFile = reader.ReadToEnd();
			}
			catch
			{
				System.Diagnostics.Trace.WriteLine("Failed to read resource from Siteman.dll");
				Application["SystemError"] = "Failed to load the required resource";
				bSuccess = false;
			}

			if (bSuccess)
			{
				try
				{
					// Load xslt file
					StringReader reader = new StringReader(xsltFile);
					XmlTextReader xmlReader = new XmlTextReader(reader);
					m_xslt.Load(xmlReader, null, null);
					System.Diagnostics.Trace.WriteLine("The resource is loading successfully");
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Xml reader failed to read the required resource");
				}
			}
		}

		/// <summary>
		/// download the advert file from the server and save it as Ads.xml
		/// </summary>
		private void DownloadAdvertiseFile()
		{
			FileStream fileStream = null;
			try
			{
				WebService webService = new WebService();
				string fileName = Server.MapPath("Ads.xml");
				string content = "";
				// Ads.xml is written only when the service reports success, and FileMode.Create
				// replaces any earlier copy.
				bool b = webService.GetAdvertiseFile(out content);
				if (b)
				{
					fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
					using (StreamWriter sw = new StreamWriter(fileStream))
					{
						sw.Write(content);
					}
					System.Diagnostics.Trace.WriteLine("Download adv successfully");
				}
			}
			catch
			{
				System.Diagnostics.Trace.WriteLine("Failed to download adv file");
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close();
			}
		}

		private void UpdateUsers()
		{
			try
			{
				SortedList userMap = (SortedList)Application["UserMap"];
				WebService webService = new WebService();
				// Reports this installation's ID and the number of loaded users; any failure,
				// including a missing user map, is only traced.
				webService.UpdateUsers(Security.SystemID, userMap.Count);
				System.Diagnostics.Trace.WriteLine("update user");
			}
			catch
			{
				System.Diagnostics.Trace.WriteLine("Failed to update users");
			}
		}

		private void UpdateHitCount()
		{
			Application["HitCount"] = 0;
			System.Timers.Timer timer = new System.Timers.Timer();
			timer.Enabled = true;
			// 5 * 60 * 60 * 1000 = 18,000,000 ms, so the hit count is sent every five hours.
			timer.Interval = 5 * 60 * 60 * 1000;
			timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
			// Kept in Application state so the timer stays referenced for the application's
			// lifetime.
			Application["Timer"] = timer;
		}

		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				int		count = (int)Application["HitCount"];
				WebService	webService = new WebService();
				webService.UpdateHitCount(Security.SystemID, count);
				// Reset only after a successful upload, so after a failed send the count carries
				// over into the next interval.
				Application["HitCount"] = 0;
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Failed to update hit count. Exeception: " + ex.Message);
			}
			catch
			{
				System.Diagnostics.Trace.WriteLine("Failed to update hit count");
			}
		}
		#endregion Private Methods
 
		#region Web Form Designer generated code
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}

		#endregion	// Web Form Designer generated
	}
}
