/*
 * After a restart, checks that the Login page shows the licence refusal, the runtime version and
 * the system ID read back from the registry.
 */
using System;
using Xunit;

namespace SiteMan.Tests
{
	[Collection("Site")]
	public class StartTests
	{
		private readonly Site site;

		public StartTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void FreshStartShowsLicenceRefusalVersionAndSystemId()
		{
			site.Restart();
			string html = new Browser(site).Get("Login.aspx");

			// Security keeps the system ID in the registry, each character shifted by 2
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\AppKey");
			string systemId = "";
			// Taking 2 off each character gives the ID as the page shows it.
			foreach (char c in (string)key.GetValue("SystemID"))
				systemId += (char)(c - 2);

			Assert.Contains("Your token is expired, please contact us to buy a new token", html);
			// The page's version must equal the test process's own Environment.Version, so the
			// test and the site must run on the same runtime.
			Assert.Contains("<span id=\"Version\">" + Environment.Version + "</span>", html);
			Assert.Contains("<span id=\"SystemID\">" + systemId + "</span>", html);
		}
	}
}
