/*
 * Brings the running site into states that end on the message page or on a login error, and checks
 * the text shown. The states are the licence refusal after a restart, bad Users.xml files named
 * through the UserFilePath setting, a paste with nothing copied, a folder pasted into itself, and
 * a user whose Dir is missing. Restarting drops the licence state, so the tests that then sign in
 * normally call Open first. The UserFilePath test rewrites Web.config and always restores it.
 */
using System;
using System.IO;
using Xunit;

namespace SiteMan.Tests
{
	[Collection("Site")]
	public class MessageTests
	{
		private readonly Site site;

		public MessageTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void LoginOnAFreshStartShowsTheLicenceRefusal()
		{
			// The restart drops the state that Open set, so the sign-in ends on the refusal
			// instead of the Browse page.
			site.Restart();
			string html = site.SignIn("writer").Html;
			Assert.Contains("<title>SiteMan - Message</title>", html);
			Assert.Contains("Your token is expired, please contact us to buy a new token", html);
		}

		[Fact]
		public void UserFilePathWithoutAGoodUsersFileShowsItsError()
		{
			string config = System.IO.Path.Combine(site.Root, "SiteMan", "Web.config");
			string original = File.ReadAllText(config);
			// The expected path joins the configured folder to Users.xml with a backslash.
			string error = "Error: The file " + site.Root + "/nowhere\\Users.xml is not exist.";
			string users = System.IO.Path.Combine(site.Root, "users");
			Directory.CreateDirectory(users);
			// The finally block puts back the original Web.config and restarts, so later tests in
			// the collection see the normal users.
			try
			{
				Assert.Contains(error, StartWithUserFilePath(config, original, site.Root + "/nowhere"));
				string html = site.SignIn("writer").Html;
				Assert.Contains("<title>SiteMan - Message</title>", html);
				Assert.Contains(error, html);

				// Text that is not XML gives "Unable to access".
				File.WriteAllText(System.IO.Path.Combine(users, "Users.xml"), "no users yet");
				Assert.Contains("Unable to access " + users + "\\Users.xml", StartWithUserFilePath(config, original, users));

				// This user lacks the Dir element that the users written by Site have, and the
				// file is reported as an invalid format.
				File.WriteAllText(System.IO.Path.Combine(users, "Users.xml"), "<Users><User><Name>a</Name><Password>p</Password>"
					+ "<AccessRight>read</AccessRight></User></Users>");
				Assert.Contains("Invalid format in " + users + "\\Users.xml", StartWithUserFilePath(config, original, users));
			}
			finally
			{
				File.WriteAllText(config, original);
				site.Restart();
			}
		}

		/// <summary>
		/// Each call inserts the appSettings block into the original text, so settings don't pile
		/// up between calls. It then restarts and returns the Login page of a fresh Browser.
		/// </summary>
		string StartWithUserFilePath(string config, string original, string folder)
		{
			File.WriteAllText(config, original.Replace("<system.web>",
				"<appSettings><add key=\"UserFilePath\" value=\"" + folder + "\" /></appSettings><system.web>"));
			site.Restart();
			return new Browser(site).Get("Login.aspx");
		}

		[Fact]
		public void PasteWithNothingCopied()
		{
			site.Open(10, 10);
			// The paste comes straight after sign-in, with no copy in the session.
			string html = site.SignIn("writer").Get("Browse.aspx?Action=paste&RelDir=\\docs&DirName=Paste");
			Assert.Contains("Nothing to paste, please copy a file or a directory first", html);
		}

		[Fact]
		public void PasteAFolderIntoItself()
		{
			site.Open(10, 10);
			site.Folder("self");
			Browser writer = site.SignIn("writer");
			writer.Get("Browse.aspx?Action=copy&Type=Type_Dir&File=self&RelDir=\\docs");
			// The copy picks \docs\self and the paste targets that same folder.
			string html = writer.Get("Browse.aspx?Action=paste&RelDir=\\docs\\self&DirName=Paste");
			Assert.Contains("A directory can not be pasted into itself", html);
		}

		[Fact]
		public void UserWhoseDirDoesNotExist()
		{
			site.Open(10, 10);
			string html = site.SignIn("lost").Html;
			// lost's Dir \missing is never created; the message links back to Browse.aspx.
			Assert.Contains("missing is not exist, ask your administrator", html);
			Assert.Contains("href=\"Browse.aspx\"", html);
		}
	}
}
