/*
 * Signs in through Login.aspx on the shared Site and checks the password and user name rules,
 * sign-in by query string, the license and machine limits, and logout; the last test drives
 * SessionMap directly. The constructor reopens with 10 licenses and 10 machines, so limits lowered
 * by one test don't carry into the next.
 */
using System;
using Xunit;

namespace SiteMan.Tests
{
	[Collection("Site")]
	public class LoginTests
	{
		private readonly Site site;

		public LoginTests(Site site)
		{
			this.site = site;
			site.Open(10, 10);
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			string html = site.SignIn("writer", "Secret").Html;
			Assert.Contains("Invalid Credentials: Please try again.", html);
		}

		[Fact]
		public void RightPasswordWithNameInOtherCaseShowsBrowse()
		{
			// Users.xml spells the user "Writer", so a sign-in as "WRITER" shows that the name is
			// matched regardless of case.
			string html = site.SignIn("WRITER").Html;
			Assert.Contains("<title>SiteMan</title>", html);
			Assert.Contains("id=\"RelDir\" value=\"\\docs\"", html);
		}

		[Fact]
		public void SignInByQueryString()
		{
			string html = new Browser(site).Get("Login.aspx?UserID=Reader&Password=secret");
			Assert.Contains("<title>SiteMan</title>", html);
		}

		[Fact]
		public void SecondSessionGetsTheSeatAfterTheFirstLogsOut()
		{
			// With 1 license, the second session is refused while the first holds the seat;
			// logging out frees it.
			site.Open(1, 10);
			Browser first = site.SignIn("writer");
			Browser second = site.SignIn("reader");
			Assert.Contains("The current number of licenses using are 1. This will exceed the limit(1), please purchase more licenses", second.Html);

			first.Get("Logout.aspx");
			Assert.Contains("<title>SiteMan</title>", site.SignIn("reader").Html);
		}

		[Fact]
		public void MachineLimitRefusesTheLogin()
		{
			// Zero machines refuses even the first login, showing the limit 0.
			site.Open(10, 0);
			Assert.Contains("The limit of licenses is reached (0), please purchase more licenses", site.SignIn("writer").Html);
		}

		[Fact]
		public void AfterLogoutBrowseSendsToLogin()
		{
			Browser browser = site.SignIn("writer");
			Assert.Contains("SiteMan - Login", browser.Get("Logout.aspx"));
			Assert.Contains("SiteMan - Login", browser.Get("Browse.aspx"));
		}

		[Fact]
		public void SessionMapTakesOnlyTheSeatOfASessionIdleOverFiveMinutes()
		{
			// Two seats: a has been idle 6 minutes, over five, so c takes its seat. b at 4 minutes
			// keeps its seat, so d is refused and the count stays 2.
			SessionMap map = new SessionMap(2);
			Assert.True(map.Add("a", DateTime.Now.AddMinutes(-6)));
			Assert.True(map.Add("b", DateTime.Now.AddMinutes(-4)));
			Assert.True(map.Add("c", DateTime.Now));
			Assert.False(map.Exist("a"));
			Assert.False(map.Add("d", DateTime.Now));
			Assert.Equal(2, map.Count);
		}
	}
}
