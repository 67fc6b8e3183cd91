/*
 * Site is the fixture shared by every class in the "Site" collection. It lays out a temp root with
 * SiteMan/System/Users.xml, an empty docs folder and the Licence test page, runs the repo's
 * start.sh against it on a free port, and on Dispose kills the server and deletes the root.
 * Restart, Open and SignIn all change the one running server, so tests in the collection depend on
 * calling them in the right order. Browser keeps one cookie session and posts back the hidden
 * fields of the page it last fetched, so a page must be fetched before it is posted to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SiteMan.Tests
{
	/// <summary>
	/// Serves a temp copy of the built site with start.sh, as ROOT/SiteMan, with
	/// its own Users.xml and the test-only page Licence/Licence.aspx.
	/// </summary>
	public class Site : IDisposable
	{
		public static readonly string Repo = FindRepo();
		/// <summary>
		/// A GUID in the name keeps separate runs from sharing a root.
		/// </summary>
		public readonly string Root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "siteman-" + Guid.NewGuid().ToString("N"));
		public readonly string Url;
		private readonly Process server;

		public Site()
		{
			string app = System.IO.Path.Combine(Root, "SiteMan");
			Directory.CreateDirectory(System.IO.Path.Combine(app, "System"));
			Directory.CreateDirectory(System.IO.Path.Combine(Root, "docs"));
			// There are three users, each with the password "secret"; lost points at \missing,
			// which is never created.
			File.WriteAllText(System.IO.Path.Combine(app, "System", "Users.xml"), "<Users>"
				+ User("Writer", "\\docs", "write") + User("reader", "\\docs", "read") + User("lost", "\\missing", "write")
				+ "</Users>");
			string licence = System.IO.Path.Combine(app, "Licence");
			Directory.CreateDirectory(licence);
			foreach (string file in Directory.GetFiles(System.IO.Path.Combine(Repo, "tests", "SiteMan.Tests", "Licence")))
				File.Copy(file, System.IO.Path.Combine(licence, System.IO.Path.GetFileName(file)));

			// start.sh gets the root, this port and a second free port, with SITEMAN_NO_BUILD set
			// to 1 in its environment.
			int port = FreePort();
			Url = "http://127.0.0.1:" + port + "/";
			ProcessStartInfo info = new ProcessStartInfo("bash", string.Format("\"{0}/start.sh\" \"{1}\" {2} {3}", Repo, Root, port, FreePort()));
			info.UseShellExecute = false;
			info.EnvironmentVariables["SITEMAN_NO_BUILD"] = "1";
			server = Process.Start(info);
			WaitForStart();
		}

		static string User(string name, string dir, string right)
		{
			return "<User><Name>" + name + "</Name><Password>secret</Password><Dir>" + dir
				+ "</Dir><AccessRight>" + right + "</AccessRight></User>";
		}

		static string FindRepo()
		{
			// Walks up from the test binaries until a folder holds start.sh. TrimEnd is needed
			// because GetDirectoryName of "/r/tests/bin/" is "/r/tests/bin", while of
			// "/r/tests/bin" it is "/r/tests".
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(System.IO.Path.Combine(dir, "start.sh")))
				dir = System.IO.Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}

		static int FreePort()
		{
			// Port 0 lets the system choose a free port, which is read back and released.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// the first request of a start goes to a page in the app folder
		/// </summary>
		void WaitForStart()
		{
			// Tries up to 120 times, half a second apart, about a minute in all. Connection errors
			// while starting are ignored, and "SystemID" marks a Login page that has been fully
			// served.
			for (int i = 0; i < 120; i++)
			{
				try
				{
					if (new Browser(this).Get("Login.aspx").Contains("SystemID"))
						return;
				}
				catch (Exception)
				{
				}
				Thread.Sleep(500);
			}
			throw new Exception("SiteMan did not start at " + Url);
		}

		/// <summary>
		/// a fresh start of the application, as after a change of Web.config
		/// </summary>
		public void Restart()
		{
			// ASP.NET restarts an application when its Web.config changes, so touching the file's
			// time is enough. The pause keeps the polling below from meeting the application that
			// was running before.
			File.SetLastWriteTime(System.IO.Path.Combine(Root, "SiteMan", "Web.config"), DateTime.Now);
			Thread.Sleep(1500);
			WaitForStart();
		}

		/// <summary>
		/// leaves the application as a valid licence would, through the test-only page
		/// </summary>
		public void Open(int licenses, int machines)
		{
			// The page must answer exactly OK once trimmed.
			Assert.Equal("OK", new Browser(this).Get("Licence/Licence.aspx?Licenses=" + licenses + "&Machines=" + machines).Trim());
		}

		/// <summary>
		/// a folder under \docs, with the given files (name, content)
		/// </summary>
		public string Folder(string name, params string[] files)
		{
			string dir = System.IO.Path.Combine(Root, "docs", name);
			Directory.CreateDirectory(dir);
			// files is read in name and content pairs.
			for (int i = 0; i < files.Length; i += 2)
				File.WriteAllText(System.IO.Path.Combine(dir, files[i]), files[i + 1]);
			return dir;
		}

		/// <summary>
		/// signs in through Login.aspx
		/// </summary>
		public Browser SignIn(string user, string password = "secret")
		{
			// The Get fills Html with the login form's hidden fields, which the Post needs.
			Browser browser = new Browser(this);
			browser.Get("Login.aspx");
			browser.Post("Login.aspx", "UserID=" + user, "UserPass=" + password, "Submit=Login");
			return browser;
		}

		public void Dispose()
		{
			// kill stops the bash process started above, and the root is deleted only after
			// waiting up to 20 seconds for it to exit.
			Process.Start("kill", server.Id.ToString()).WaitForExit();
			server.WaitForExit(20000);
			Directory.Delete(Root, true);
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<Site>
	{
	}

	/// <summary>
	/// a browser's session: cookies, and the hidden fields of the last page sent back
	/// </summary>
	public class Browser
	{
		private readonly HttpClient client;
		/// <summary>
		/// Holds the body of the last response; Send reads the hidden fields from it.
		/// </summary>
		public string Html = "";

		public Browser(Site site)
		{
			HttpClientHandler handler = new HttpClientHandler();
			handler.CookieContainer = new CookieContainer();
			client = new HttpClient(handler);
			client.BaseAddress = new Uri(site.Url);
		}

		public string Get(string path)
		{
			// GetStringAsync throws on a status that is not a success, so a failing page fails the
			// test here.
			return Html = client.GetStringAsync(path).Result;
		}

		public string Post(string path, params string[] fields)
		{
			return Send(path, fields, null, null);
		}

		public string Upload(string path, string fileName, string content)
		{
			return Send(path, new string[] { "Upload=Upload" }, fileName, content);
		}

		string Send(string path, string[] fields, string fileName, string content)
		{
			MultipartFormDataContent form = new MultipartFormDataContent();
			List<string> all = new List<string>(fields);
			// The pattern expects name, id and value in that order; hidden fields missing from the
			// last page are simply not sent.
			foreach (Match m in Regex.Matches(Html, "name=\"(__VIEWSTATE|__EVENTVALIDATION|__EVENTTARGET)\" id=\"\\w+\" value=\"([^\"]*)\""))
				all.Add(m.Groups[1].Value + "=" + m.Groups[2].Value);
			foreach (string field in all)
			{
				// Splitting at the first '=' lets a value hold '=' itself, as in
				// "DirName=NewName=new.txt;File=old.txt;Type=Type_File".
				int pos = field.IndexOf('=');
				form.Add(new StringContent(field.Substring(pos + 1)), field.Substring(0, pos));
			}
			if (fileName != null)
				form.Add(new StringContent(content), "File1", fileName);
			HttpResponseMessage response = client.PostAsync(path, form).Result;
			// Unlike Get, the body is returned whatever the status, so error pages after a post
			// can be checked.
			return Html = response.Content.ReadAsStringAsync().Result;
		}
	}
}
