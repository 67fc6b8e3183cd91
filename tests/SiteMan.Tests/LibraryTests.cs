/*
 * Calls the System1 library in the test process and checks each part through its public results:
 * token encoding and decoding, helper parsers, per-user bad-password counts, the cart, Config, the
 * mail senders, page division and URL parts. The static constructor runs once before any test and
 * fills Config's static settings from a temp copy of Config.txt and ItemSold.htm, so every test
 * reads the same values. Rows builds the one-column DataSet that the paging and export tests pass
 * in. The mail test answers SMTP itself through Receive on a loopback listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System1;
using Xunit;

namespace SiteMan.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// Config reads the library's site folder, laid out at a lower-case path
		/// </summary>
		static LibraryTests()
		{
			// The folder name is lower case because Config lowercases the path it is given. An
			// earlier run's folder is deleted first, because File.Copy without overwrite throws
			// when the target already exists.
			string site = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "system1-tests");
			if (Directory.Exists(site))
				Directory.Delete(site, true);
			foreach (string file in new string[] { "System/Config.txt", "System2/ItemSold.htm" })
			{
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.Combine(site, file)));
				File.Copy(System.IO.Path.Combine(Site.Repo, "WebApplication1/src", file), System.IO.Path.Combine(site, file));
			}
			// The instance is thrown away; only the static Config.Settings it fills is used.
			new Config(site + "/", System.IO.Path.GetFileName(site));
		}

		/// <summary>
		/// Builds a table named Table with one column, Item, holding "Item 1" to "Item count".
		/// </summary>
		static DataSet Rows(int count)
		{
			DataSet ds = new DataSet();
			DataTable table = ds.Tables.Add("Table");
			table.Columns.Add("Item");
			for (int i = 1; i <= count; i++)
				table.Rows.Add(new object[] { "Item " + i });
			return ds;
		}

		[Fact]
		public void EZPassTokensDecodeAndAChangedTokenDoesNot()
		{
			EZPass pass = new EZPass();
			// CreateEZPass takes MM/dd/yyyy strings for the start and end dates, then the license
			// count and the system ID.
			Assert.True(pass.Decode(EZPass.CreateEZPass("12/01/2026", "01/31/2027", "5", "123456789")));
			Assert.Equal("5", pass._sLicenses);
			Assert.Equal(new DateTime(2027, 1, 31), pass._end);
			string token = pass.Encode("12/01/2026 - 01/31/2027 - 7 - 42");
			Assert.True(pass.Decode(token));
			Assert.Equal("42", pass._sSystemId);
			// Raising one character of the token by one must make Decode return false.
			Assert.False(pass.Decode(token.Substring(0, 5) + (char)(token[5] + 1) + token.Substring(6)));
			Assert.Equal("Wrong format", pass.Encode("12/01/2026 - 01/31/2027"));

			EZPass2 pass2 = new EZPass2();
			// EZPass2 takes DateTime values and also machines, product and version; ReadToken
			// lists them in N, V, ID, M, L, D order.
			token = EZPass2.CreateEZPass(new DateTime(2026, 12, 1), new DateTime(2027, 1, 31), "5", "123456789", "3", "2222", "1");
			Assert.True(pass2.Decode(token));
			Assert.Equal("3", pass2._sMachines);
			Assert.Equal("2222", pass2._sProduct);
			Assert.Equal(" N = 2222; V = 1; ID = 123456789; M = 3; L = 5; D = 12/01/2026 : 01/31/2027", pass2.ReadToken);
			Assert.False(pass2.Decode(token.Substring(0, 9) + (char)(token[9] + 1) + token.Substring(10)));
			// An end date before the start date makes CreateEZPass throw a plain Exception.
			Assert.Throws<Exception>(() => EZPass2.CreateEZPass("01/31/2027", "12/01/2026", "5", "1", "3", "2222", "1"));
		}

		[Fact]
		public void Utilities()
		{
			// RandomName gives ten digits, the first of which is 1 or 2.
			Assert.Matches("^[12][0-9]{9}$", System1.Utilities.RandomName());
			Assert.True(System1.Utilities.IsTempUser("TempSession_12"));
			Assert.False(System1.Utilities.IsTempUser("Temp_12"));
			// Dates must be MM/dd/yyyy with a four-digit year; ConvertDT returns 1 January 2000
			// for one it can't read.
			Assert.True(System1.Utilities.IsDateValid("12/31/2026"));
			Assert.False(System1.Utilities.IsDateValid("31/12/2026"));
			Assert.False(System1.Utilities.IsDateValid("12/31/26"));
			Assert.Equal(new DateTime(2026, 12, 31), System1.Utilities.ConvertDT("12/31/2026"));
			Assert.Equal(new DateTime(2000, 1, 1), System1.Utilities.ConvertDT("31/12/2026"));
			Assert.True(System1.Utilities.IsInteger("42"));
			Assert.False(System1.Utilities.IsInteger("4.2"));
			Assert.True(System1.Utilities.IsDecimal("4.2"));
			Assert.False(System1.Utilities.IsDecimal("four"));
			// IsNumber accepts a dot as the decimal mark and refuses a comma.
			Assert.True(AlphaNumeric.IsNumber("3.14"));
			Assert.False(AlphaNumeric.IsNumber("3,14"));
			Assert.True(AlphaNumeric.IsWholeNumber("314"));
			Assert.False(AlphaNumeric.IsWholeNumber("3.14"));

			DataSet ds = Rows(2);
			ds.Tables[0].Columns.Add("Price");
			ds.Tables[0].Rows[1]["Price"] = "9.5";
			// The export writes the header row and then the data rows, tab separated and ending in
			// CRLF; the Price left unset in row 1 comes out empty.
			Assert.Equal("Item\tPrice\r\nItem 1\t\r\nItem 2\t9.5\r\n", System1.Utilities.ConvertToXLS(ds));
		}

		[Fact]
		public void BadPasswordsAreCountedPerUserAndResetAfterTenMinutes()
		{
			// Counts are kept per user name, and a name never incremented counts 0.
			BadUser bad = BadUser.Create();
			bad.Increment("joe");
			bad.Increment("joe");
			Assert.Equal(2, bad.Count("joe"));
			Assert.Equal(0, bad.Count("ann"));

			// Sets the private timeStamp of joe's BadPassword to 11 minutes ago, past the
			// ten-minute window, so Count falls back to 0.
			typeof(BadPassword).GetField("timeStamp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(bad["joe"], DateTime.Now.AddMinutes(-11));
			Assert.Equal(0, bad.Count("joe"));
		}

		[Fact]
		public void CartCountsItemsAndNamesThePayment()
		{
			Cart cart = new Cart();
			// Add without a count adds 1, so book ends at 2 + 1 = 3.
			cart.Add("book", 2);
			cart.Add("pen");
			cart.Add("book");
			Assert.Equal(3, cart.Count("book"));
			Assert.Equal(0, cart.Count("ink"));
			// CombindItems is keyed by item name in sorted order, and each value is a Value whose
			// V is the count.
			SortedList items = cart.CombindItems();
			Assert.Equal(new object[] { "book", "pen" }, new ArrayList(items.Keys).ToArray());
			Assert.Equal(1, ((Value)items["pen"]).V);

			// A new cart names PayPal; the check method gives a Chinese name.
			Assert.Equal("PayPal", cart.PaymentName);
			cart.Payment = Cart.PaymentMethods.check;
			Assert.Equal("公司或個人支票", cart.PaymentName);

			Cart.MailAddress address = new Cart.MailAddress();
			address.city = "Taipei";
			cart.Address = address;
			Assert.Equal("Taipei", cart.Address.city);

			// Remove drops book whatever its count, leaving pen alone.
			cart.Remove("book");
			Assert.Single(cart.Items);
			cart.Empty();
			Assert.True(cart.IsEmpty());
		}

		[Fact]
		public void ConfigReadsTheKeyValueLinesOfConfigTxt()
		{
			// These values come from the copied Config.txt, which holds exactly 4 key/value lines.
			Assert.Equal("127.0.0.1", Config.Settings["Mail_Server"]);
			Assert.Equal("20", Config.Settings["PageSize"]);
			Assert.Equal("10", Config.Settings["PagesPerSet"]);
			Assert.Equal(4, Config.Settings.Count);
		}

		[Fact]
		public void AuctionItemSoldAndTradeMailSendThroughTheMailServer()
		{
			List<string> mails = new List<string>();
			TcpListener listener = new TcpListener(IPAddress.Loopback, 25);
			listener.Start();
			// The thread accepts three connections in turn, one mail each: AuctionItemSold sends
			// two, to the seller and then the buyer, and TradeMail sends one.
			Thread server = new Thread(delegate()
			{
				for (int i = 0; i < 3; i++)
					mails.Add(Receive(listener.AcceptTcpClient()));
			});
			server.Start();
			Mail.AuctionItemSold("seller@localhost", "buyer@localhost", "I7", "Clock & key", "10", "Lin", "Mei",
				"Wang", "Bo", "S9", "2", "25", "5", "1 Seller Road", "2 Buyer Street");
			TradeMail.SendMail("trade@localhost", "bo@localhost", "<p>Your offer</p>", "Offer");
			// The 20-second limit makes a missing mail fail on the count instead of hanging the
			// test run.
			server.Join(20000);
			listener.Stop();

			Assert.Equal(3, mails.Count);
			Assert.Contains("RCPT TO: <seller@localhost>", mails[0]);
			Assert.Contains("<h3>Item Sold</h3>", mails[0]);
			Assert.Contains("RCPT TO: <buyer@localhost>", mails[1]);
			Assert.Contains("<h3>You won the item</h3>", mails[1]);
			Assert.Contains("RCPT TO: <bo@localhost>", mails[2]);
			Assert.Contains("Subject: Offer", mails[2]);
			Assert.Contains("<p>Your offer</p>", mails[2]);
			// Both auction mails share the sender, the item line with & encoded and the buyer
			// line, and neither holds a "$".
			foreach (string mail in mails.GetRange(0, 2))
			{
				Assert.Contains("MAIL FROM: <sales@localhost>", mail);
				Assert.Contains("<p>Item I7: Clock &amp; key</p>", mail);
				Assert.Contains("<p>Buyer: Bo Wang (buyer@localhost)<br>2 Buyer Street</p>", mail);
				Assert.DoesNotContain("$", mail);
			}
		}

		/// <summary>
		/// the SMTP server's side of one mail: the envelope and the data
		/// </summary>
		static string Receive(TcpClient client)
		{
			// Greets with 220 and answers 250 to each command until QUIT or a closed stream. After
			// DATA it answers 354 and gathers lines up to the lone "." (which is not kept), then
			// answers 250 for the data. The returned text holds the envelope lines and the body,
			// each ended by "\n".
			using (client)
			{
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream());
				writer.AutoFlush = true;
				writer.NewLine = "\r\n";
				writer.WriteLine("220 localhost");
				string mail = "";
				string line;
				while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
				{
					mail += line + "\n";
					if (line.StartsWith("DATA"))
					{
						writer.WriteLine("354 Go ahead");
						while ((line = reader.ReadLine()) != ".")
							mail += line + "\n";
					}
					writer.WriteLine("250 OK");
				}
				writer.WriteLine("221 Bye");
				return mail;
			}
		}

		[Fact]
		public void PageDividerPagesTheTableInSets()
		{
			SortedList map = new SortedList();
			map["Page"] = "9";
			map["Title"] = "List";
			// With PageSize 20 from Config, 25 rows make 2 pages. Page 9 is past the end, so page
			// 2 is shown with its 5 items, Item 21 to Item 25.
			string xml = new PageDivider().CreateXml(Rows(25), map);
			Assert.Contains("<TotalItems>25</TotalItems>", xml);
			Assert.Contains("<NumItems>5</NumItems>", xml);
			Assert.Contains("<CurPage>2</CurPage>", xml);
			Assert.Contains("<Title>List</Title>", xml);
			Assert.Contains("<Item>Item 21</Item>", xml);
			Assert.DoesNotContain("<Item>Item 20</Item>", xml);

			// With no Page given, PageDivider(2) puts all 25 items on page 1. A default divider
			// runs first on the same map, and wide's result must still hold after it.
			PageDivider wide = new PageDivider(2);
			map.Remove("Page");
			new PageDivider().CreateXml(Rows(25), map);
			xml = wide.CreateXml(Rows(25), map);
			Assert.Contains("<CurPage>1</CurPage>", xml);
			Assert.Contains("<NumItems>25</NumItems>", xml);

			ShowFeedback feedback = new ShowFeedback("joe");
			// PageSize 2 gives 13 pages for 25 rows, and sets of 3 put page 5 in the set 4 to 6.
			// So Previous is 3, Next is 7, 4 is listed but 7 is not, and page 5 holds Items 9 and
			// 10.
			feedback.PageSize = 2;
			feedback.PagesPerSet = 3;
			map["Page"] = "5";
			xml = feedback.CreateXml(Rows(25), map);
			Assert.Contains("<OwnerID>joe</OwnerID>", xml);
			Assert.DoesNotContain("<Title>", xml);
			Assert.Contains("<TotalPages>13</TotalPages>", xml);
			Assert.Contains("<Previous>3</Previous>", xml);
			Assert.Contains("<Next name=\"7\">7</Next>", xml);
			Assert.Contains("<number name=\"4\">4</number>", xml);
			Assert.DoesNotContain("<number name=\"7\">", xml);
			Assert.Contains("<Item>Item 10</Item>", xml);
		}

		[Fact]
		public void UrlGivesDomainAndVirtualDir()
		{
			// Domain keeps the scheme, host and port, and VirtualDir is the first path segment, or
			// "" for a page at the root.
			URL url = new URL(new Uri("http://www.example.com:8080/uic/WebForm1.aspx?a=1"));
			Assert.Equal("http://www.example.com:8080", url.Domain);
			Assert.Equal("uic", url.VirtualDir);
			Assert.Equal("", new URL(new Uri("http://www.example.com/WebForm1.aspx")).VirtualDir);
		}
	}
}
