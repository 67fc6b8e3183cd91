/*
 * Drives Browse.aspx through signed-in Browser sessions against the one running Site, and checks
 * each action both in the HTML sent back and in the files under site.Root/docs. Each test makes
 * its own folder under \docs by name, so tests that share the running site don't see each other's
 * files. xUnit builds a new instance for each test, so the constructor reopens the licence with 10
 * licenses and 10 machines and signs in a fresh "writer" session every time. Posts depend on the
 * page fetched just before them, because Browser sends back that page's hidden fields.
 */
using System;
using System.IO;
using Xunit;

namespace SiteMan.Tests
{
	[Collection("Site")]
	public class BrowseTests
	{
		private readonly Site site;
		private readonly Browser writer;

		public BrowseTests(Site site)
		{
			this.site = site;
			// Open must come before SignIn: after a restart the login shows the licence refusal
			// instead of the Browse page.
			site.Open(10, 10);
			writer = site.SignIn("writer");
		}

		[Fact]
		public void ListingShowsTheUsersDirAndKeepsHimInside()
		{
			// Folder takes name and content pairs; the name "Tom & Jerry.txt" checks that the
			// listing HTML-encodes names as &amp;.
			site.Folder("listing", "note.txt", "hello", "Tom & Jerry.txt", "x");
			Assert.Contains("[listing]", writer.Get("Browse.aspx"));
			Assert.Contains("<td>note.txt</td>", writer.Get("Browse.aspx?RelDir=\\docs\\listing"));
			Assert.Contains("<td>Tom &amp; Jerry.txt</td>", writer.Html);

			// Asking for \SiteMan, the application folder, must still leave writer at his own
			// \docs and must not list the System folder.
			string html = writer.Get("Browse.aspx?RelDir=\\SiteMan");
			Assert.Contains("id=\"RelDir\" value=\"\\docs\"", html);
			Assert.DoesNotContain("[System]", html);

			// docs2 begins with the same letters as writer's \docs, and its subfolder must not be
			// listed for him.
			Directory.CreateDirectory(Path.Combine(site.Root, "docs2", "other"));
			Assert.DoesNotContain("[other]", writer.Get("Browse.aspx?RelDir=\\docs2"));
		}

		[Fact]
		public void SortBySize()
		{
			// The contents are 100, 10 and 1 bytes long, so an ascending size sort gives small,
			// then mid, then big.
			site.Folder("sorted", "big.txt", new string('b', 100), "mid.txt", "mmmmmmmmmm", "small.txt", "s");
			string html = writer.Get("Browse.aspx?RelDir=\\docs\\sorted&SortBy=Size");
			Assert.True(html.IndexOf("small.txt") < html.IndexOf("mid.txt"));
			Assert.True(html.IndexOf("mid.txt") < html.IndexOf("big.txt"));
		}

		[Fact]
		public void PagingAfterSet()
		{
			site.Folder("paged", "f1", "1", "f2", "2", "f3", "3", "f4", "4", "f5", "5");
			// One column of 2 items gives 2 items per page, so 5 files make 3 pages, and page 2
			// holds f3 and f4 only.
			writer.Post("Browse.aspx?RelDir=\\docs", "Columns=1", "ItemsPerColumn=2", "Set=Set");
			string html = writer.Get("Browse.aspx?RelDir=\\docs\\paged&Page=2");
			Assert.Contains("<td>f3</td>", html);
			Assert.Contains("<td>f4</td>", html);
			Assert.DoesNotContain("<td>f2</td>", html);
			Assert.DoesNotContain("<td>f5</td>", html);
			Assert.Contains("Page=3\">3</a>", html);
			Assert.Contains("(3 pages)", html);

			// Posting zero columns must leave the count at 3 pages.
			writer.Post("Browse.aspx?RelDir=\\docs", "Columns=0", "ItemsPerColumn=2", "Set=Set");
			Assert.Contains("(3 pages)", writer.Get("Browse.aspx?RelDir=\\docs\\paged&Page=2"));
		}

		[Fact]
		public void Upload()
		{
			string dir = site.Folder("upload");
			// This Get fills writer.Html with the page's hidden fields, which the upload post
			// sends back.
			writer.Get("Browse.aspx?RelDir=\\docs\\upload");
			string html = writer.Upload("Browse.aspx?RelDir=\\docs\\upload", "up.txt", "uploaded");
			Assert.Equal("uploaded", File.ReadAllText(Path.Combine(dir, "up.txt")));
			Assert.Contains("<td>up.txt</td>", html);

			// The client sends a name with a path; only its last part, up2.txt, is used for the
			// saved file.
			writer.Upload("Browse.aspx?RelDir=\\docs\\upload", "/home/me/up2.txt", "from a path");
			Assert.Equal("from a path", File.ReadAllText(Path.Combine(dir, "up2.txt")));

			// A directory named taken.txt blocks writing a file of that name, so the upload fails.
			// The error text keeps the page's own spelling and must not show the server's root
			// path.
			Directory.CreateDirectory(Path.Combine(dir, "taken.txt"));
			html = writer.Upload("Browse.aspx?RelDir=\\docs\\upload", "taken.txt", "x");
			Assert.Contains("Falied to upload taken.txt", html);
			Assert.DoesNotContain(site.Root, html);
		}

		[Fact]
		public void CreateFolderStaysInTheFolderShown()
		{
			string dir = site.Folder("create");
			writer.Get("Browse.aspx?RelDir=\\docs\\create");
			string html = writer.Post("Browse.aspx?RelDir=\\docs\\create", "Action=create", "DirName=made");
			Assert.True(Directory.Exists(Path.Combine(dir, "made")));
			Assert.Contains("[made]", html);

			// A file named R&D blocks creating a directory of that name, and the error must show
			// the name encoded as R&amp;D.
			File.WriteAllText(Path.Combine(dir, "R&D"), "x");
			html = writer.Post("Browse.aspx?RelDir=\\docs\\create", "Action=create", "DirName=R&D");
			Assert.Contains("Failed to create directory: R&amp;D", html);
		}

		[Fact]
		public void Rename()
		{
			string dir = site.Folder("rename", "old.txt", "x");
			writer.Get("Browse.aspx?RelDir=\\docs\\rename");
			// The rename travels in the one DirName field as NewName, File and Type parts
			// separated by semicolons.
			string html = writer.Post("Browse.aspx?RelDir=\\docs\\rename", "Action=rename", "DirName=NewName=new.txt;File=old.txt;Type=Type_File");
			Assert.True(File.Exists(Path.Combine(dir, "new.txt")));
			Assert.False(File.Exists(Path.Combine(dir, "old.txt")));
			Assert.Contains("<td>new.txt</td>", html);

			// a&b.txt doesn't exist, so the rename fails and the message encodes the old name.
			html = writer.Post("Browse.aspx?RelDir=\\docs\\rename", "Action=rename", "DirName=NewName=c.txt;File=a&b.txt;Type=Type_File");
			Assert.Contains("Failed to rename: a&amp;b.txt to c.txt", html);
		}

		[Fact]
		public void Delete()
		{
			string dir = site.Folder("delete", "gone.txt", "x");
			// Delete is a plain GET: File is taken relative to RelDir, and Type tells a file from
			// a directory.
			string html = writer.Get("Browse.aspx?Action=delete&Type=Type_File&File=gone.txt&RelDir=\\docs\\delete");
			Assert.False(File.Exists(Path.Combine(dir, "gone.txt")));
			Assert.DoesNotContain("<td>gone.txt</td>", html);

			// %26 decodes to &, and no directory R&D exists here, so the delete fails with the
			// name encoded.
			html = writer.Get("Browse.aspx?Action=delete&Type=Type_Dir&File=R%26D&RelDir=\\docs\\delete");
			Assert.Contains("Failed to delete R&amp;D", html);
		}

		[Fact]
		public void CopyAndPasteAFile()
		{
			site.Folder("from", "copied.txt", "content");
			string target = site.Folder("to");
			// Copy only records the item in the session; the paste into another RelDir writes the
			// file there.
			writer.Get("Browse.aspx?Action=copy&Type=Type_File&File=copied.txt&RelDir=\\docs\\from");
			string html = writer.Get("Browse.aspx?Action=paste&RelDir=\\docs\\to&DirName=Paste");
			Assert.Equal("content", File.ReadAllText(Path.Combine(target, "copied.txt")));
			Assert.Contains("<td>copied.txt</td>", html);
		}

		[Fact]
		public void CopyAndPasteAFolderWithASubFolder()
		{
			string source = site.Folder("tree");
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "sub", "leaf.txt"), "leaf");
			string target = site.Folder("treehouse");
			// The folder tree and its subfolder are copied from \docs into \docs\treehouse. The
			// last check makes sure the paste does not nest tree inside itself a second time.
			writer.Get("Browse.aspx?Action=copy&Type=Type_Dir&File=tree&RelDir=\\docs");
			string html = writer.Get("Browse.aspx?Action=paste&RelDir=\\docs\\treehouse&DirName=Paste");
			Assert.Equal("leaf", File.ReadAllText(Path.Combine(target, "tree", "sub", "leaf.txt")));
			Assert.Contains("[tree]", html);
			Assert.False(Directory.Exists(Path.Combine(target, "tree", "tree")));
		}

		[Fact]
		public void ReadUserHasNoUploadOrCreateAndHisDeleteIsRefused()
		{
			string dir = site.Folder("readonly", "kept.txt", "x");
			// reader has the read right; his page leaves out the upload input File1 and the Create
			// control.
			Browser reader = site.SignIn("reader");
			Assert.Contains("<td>kept.txt</td>", reader.Get("Browse.aspx?RelDir=\\docs\\readonly"));
			Assert.DoesNotContain("id=\"File1\"", reader.Html);
			Assert.DoesNotContain("id=\"Create\"", reader.Html);

			// The delete URL still reaches the page, which answers with the read-only message and
			// leaves kept.txt on disk.
			string html = reader.Get("Browse.aspx?Action=delete&Type=Type_File&File=kept.txt&RelDir=\\docs\\readonly");
			Assert.Contains("You have the read right only", html);
			Assert.True(File.Exists(Path.Combine(dir, "kept.txt")));
		}
	}
}
