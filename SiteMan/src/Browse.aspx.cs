/*
 * Serves a page that lists one folder under a root directory taken from the request, and lets
 * users with the "write" right delete, rename, copy, paste, upload and create entries there.
 * Page_Load checks the hit count, the session map and SecurityCheck first. On a first request it
 * applies the Action value and renders CreateXml's listing through an XSL transform; on a postback
 * it handles rename and create. Each operation resolves RelDir through FullPath, which falls back
 * to the root for paths outside it, and checks entry names with IsInFolder. Copy and paste share a
 * DirInfo in the session, and the column layout lives in session values set by Set_Click.
 */
namespace SiteMan
{
  using System;
  using System.Collections;
  using System1;
  using System.IO;
  using System.Web;
  using System.Web.UI.WebControls;
  using System.Web.UI.HtmlControls;


  /// <summary>
  /// The protected control fields are matched to the page markup by ID; Columns and ItemsPerColumn
  /// also seed the session layout the first time CreateXml runs.
  /// </summary>
  public class Browse : System.Web.UI.Page
  {
    protected System.Web.UI.HtmlControls.HtmlInputFile File1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl Message;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    protected System.Web.UI.WebControls.TextBox Columns;
    protected System.Web.UI.WebControls.TextBox ItemsPerColumn;
    protected System.Web.UI.WebControls.Button Set;
    protected System.Web.UI.HtmlControls.HtmlInputButton Upload;
    protected System.Web.UI.WebControls.HyperLink Home;
    protected System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
    protected System.Web.UI.HtmlControls.HtmlInputButton Create;
    protected System.Web.UI.WebControls.Xml DirList1;

    private void Page_Load(object sender, System.EventArgs e)
    {
      // Only a TokenType other than "paid" raises the shared HitCount; the unboxing cast needs
      // HitCount to hold an int.
      if ((string) Application["TokenType"] != "paid")
      {
	Application["HitCount"] = (int) Application["HitCount"] + 1;
      }
      // Hiding these controls only changes the page; each action still goes through CheckRight on
      // the server.
      if (Right != "write")
      {
	Upload.Visible = false;
	File1.Visible = false;
	Create.Visible = false;
      }
      // When a SessionMap is registered, this session's time is refreshed and a session missing
      // from the map is sent to a message page.
      SessionMap map = (SessionMap) Application["SessionMap"];
      if (map != null)
      {
	map.UpdateTime(Session.SessionID, DateTime.Now);
	if (!map.Exist(Session.SessionID))
	{
	  Server.Transfer("Common/Message.aspx?Message=Licenses_Exceed");
	}
      }
      // The "adv" token type adds an AdRotator fed from Ads.xml to the placeholder.
      if ((string) Application["TokenType"] == "adv")
      {
	AdRotator rotator = new AdRotator();
	rotator.AdvertisementFile = "Ads.xml";
	PlaceHolder1.Controls.Add(rotator);
      }
      Home.NavigateUrl = "Browse.aspx";

      // Runs before any action, so a request for a folder outside the user's assigned folder is
      // transferred away before it can change anything.
      SecurityCheck();
      if (!this.Page.IsPostBack)
      {
	// A missing RelDir means the root folder itself.
	string relDir = Request["RelDir"];
	if (relDir == null)
	{
	  relDir = "";
	}

	// Each action runs only after CheckRight passes, and CheckRight transfers read-only users to a
	// message page instead.
	string act = Request["Action"];
	if (act == "delete" && CheckRight())
	{
	  Delete();
	}
	else if (act == "rename" && CheckRight())
	{
	  Rename();
	}
	else if (act == "copy" && CheckRight())
	{
	  string type = Request["Type"];
	  string fileName = Request["File"];
	  // Copy only records type, folder and name in the session; nothing on disk changes until
	  // paste.
	  Session["DirCopy"] = new DirInfo(type, relDir, fileName);
	}
	else if (act == "paste" && CheckRight())
	{
	  Paste();
	}

	string rootDir;
	// FullPath also hands back the root in rootDir, which CreateXml needs to build the folder
	// trail.
	string dirPath = FullPath(relDir, out rootDir);
	if (!IsDirValid(dirPath))
	{
	  string msg = "This directory " + dirPath + " is not exist, ask your administrator to check the file(uses.xml) to see if a valid directory is assigned to you";
	  msg = Server.UrlEncode(msg);
	  Server.Transfer("Common/Message.aspx?UseThisMsg=" + msg);
	}
	else
	{
	  // The listing is an XML string rendered through the shared XSLT in Global.m_xslt.
	  string xml = CreateXml(dirPath, relDir, rootDir);
	  DirList1.DocumentContent = xml;
	  DirList1.Transform = Global.m_xslt;
	}
      }
      else
      {
	// On a postback only rename and create are handled, both reading their input from DirName.
	string act = Request["Action"];
	if (act == "rename" && CheckRight())
	{
	  Rename();
	}
	else if (act == "create" && CheckRight())
	{
	  CreateDir();
	}
      }
    }

    /// <summary>
    /// Copies the entry recorded by the copy action into the current RelDir and returns whether it
    /// worked; for example, folder "a" copied from "\x" and pasted into "\y" with DirName set
    /// becomes root\y\a.
    /// </summary>
    bool Paste()
    {
      DirInfo obj = (DirInfo) Session["DirCopy"];
      // Without an earlier copy in this session there is nothing to paste, and the transfer ends
      // the request.
      if (obj == null)
      {
	Server.Transfer("Common/Message.aspx?Message=Nothing_to_Paste");
	return false;
      }

      string relDir = RelDir;

      string rootDir;
      // Both paths pass through FullPath, so a stored or current folder outside the root becomes
      // the root; the second call overwrites rootDir, which is not used afterwards.
      string sourcePath = FullPath(obj.RelDir, out rootDir);
      string targetPath = FullPath(relDir, out rootDir);
      // The stored name must stay in its folder, so a name such as "..\x" stops the paste.
      if (!IsInFolder(sourcePath, obj.FileName))
      {
	return false;
      }

      bool retVal = true;
      string newDir = Request["DirName"];
      // Only when the request carries DirName is a folder of the same name created under the
      // target; without it, the folder's contents are copied straight into the current folder.
      if (obj.Type == "Type_Dir" &&
	  newDir != null &&
	  obj.FileName != null)
      {
	targetPath = targetPath + "\\" + obj.FileName;
	try
	{
	  Directory.CreateDirectory(targetPath);
	}
	catch
	{
	  retVal = false;
	}
      }

      if (obj.Type == "Type_Dir")
      {
	sourcePath = sourcePath + "\\" + obj.FileName;
	// A target path that contains the source path would copy a folder into itself or below itself,
	// so it is refused; the trailing backslashes keep "\a" from matching "\ab".
	if ((targetPath + "\\").IndexOf(sourcePath + "\\") != -1)
	{
	  Server.Transfer("Common/Message.aspx?Message=Illegal_Paste");
	}
	retVal = CopyDir.Copy(sourcePath, targetPath);
      }
      else
      {
	try
	{
	  // A single file keeps its name, and File.Copy without overwrite fails when the target
	  // exists, which gives false.
	  sourcePath = sourcePath + "\\" + obj.FileName;
	  targetPath = targetPath + "\\" + obj.FileName;
	  File.Copy(sourcePath, targetPath);
	}
	catch
	{
	  retVal = false;
	}
      }

      return retVal;
    }

    /// <summary>
    /// True only for an existing folder; a file with that path gives false.
    /// </summary>
    bool IsDirValid(string dirPath)
    {
      DirectoryInfo newDir = new DirectoryInfo(dirPath);
      return newDir.Exists;
    }

    /// <summary>
    /// Returns true for "write"; any other right transfers to the read-only message, which ends the
    /// request.
    /// </summary>
    bool CheckRight()
    {
      string curUserRight = Right;
      if (curUserRight != "write")
      {
	Server.Transfer("Common/Message.aspx?Message=Read_Only");
	return false;
      }
      return true;
    }

    /// <summary>
    /// Joins the root with relDir after turning "/" into "\". Root "C:\site" and relDir "/a/b" give
    /// "C:\site\a\b". "\..\.." resolves to "C:\", which fails the prefix test, so the root comes
    /// back. "a" without a leading slash gives "C:\sitea", which also falls back to the root.
    /// </summary>
    string FullPath(string relDir, out string rootDir)
    {
      System1.Path path = new System1.Path(Request);
      rootDir = path.RootPhysicalPath;

      string dirFullPath = rootDir + relDir.Replace("/", "\\");
      // keep the path inside the root
      if (System.IO.Path.GetFullPath(dirFullPath + "\\").IndexOf(System.IO.Path.GetFullPath(rootDir + "\\")) != 0)
      {
	dirFullPath = rootDir;
      }

      return dirFullPath;
    }

    //
    // a name keeps its path inside its folder
    //
    bool IsInFolder(string dirPath, string name)
    {
      // The name passes only if it is still the last part of the resolved path: "x.txt" passes,
      // while "..\x.txt" and "sub\x.txt" both resolve to the last part "x.txt" and fail.
      return System.IO.Path.GetFileName(System.IO.Path.GetFullPath(dirPath + "\\" + name)) == name;
    }

    /// <summary>
    /// Looks up the signed-in user in the application UserMap by identity name; a name missing from
    /// the map gives null, and reading Right then throws.
    /// </summary>
    string Right
    {
      get
      {
	SortedList userMap = (SortedList) Application["UserMap"];
	User user = (User) userMap[User.Identity.Name];
	return user.Right;
      }
    }

    /// <summary>
    /// Builds the XML for the transform: echoed request values, one page of files and folders in
    /// column blocks, all subfolders, page navigation and the trail of folders from the root to
    /// fullPath.
    /// </summary>
    string CreateXml(string fullPath, string relDir, string rootDir)
    {
      string right = Right;

      string sortBy = Request["SortBy"];
      if (sortBy == null)
      {
	sortBy = "Name";
      }
      
      string newColumns = Request["Columns"];
      string newItems = Request["Items"];
      // Once the layout is in the session it is kept there; the first time, the text boxes seed
      // it, and afterwards the boxes are refilled from it so the form shows the stored values.
      if (Session["Items"] == null)
      {
	Session["Items"] = ItemsPerColumn.Text;
      }
      else
      {
	ItemsPerColumn.Text = (string) Session["Items"];
      }

      if (Session["Columns"] == null)
      {
	Session["Columns"] = Columns.Text;
      }
      else
      {
	Columns.Text = (string) Session["Columns"];
      }

      // itemsPerPage below is the product of these two, e.g. 3 columns of 10 give 30 per page.
      int columns = Convert.ToInt32(Session["Columns"]);
      int itemsPerColumn = Convert.ToInt32(Session["Items"]);

      int pageItems = 10;

      int itemsPerPage = columns * itemsPerColumn;
      int curPageNo = 1;
      // Pages count from 1; a page past the end lists no entries, and only the reported CurPage is
      // clamped further down.
      string pageText = Request["Page"];
      if (pageText != null)
      {
	curPageNo = Convert.ToInt32(pageText);
      }

      DirectoryInfo dirInfo = new DirectoryInfo(fullPath);

      DirectoryInfo[] dirs = dirInfo.GetDirectories();

      FileInfo[] files = dirInfo.GetFiles();


      // Files and folders share one list, so sorting and paging treat them alike.
      ArrayList al = new ArrayList(files);
      al.AddRange(dirs);

      MyCompare comparer = new MyCompare(sortBy);
      al.Sort(comparer);

      XmlFormatter xmlFormatter = new XmlFormatter();

      string xml = xmlFormatter.beginTag("Directory", true);

      xml += xmlFormatter.beginTag("Items", false);
      xml += Server.HtmlEncode(newItems);
      xml += xmlFormatter.endTag("Items", false);

      xml += xmlFormatter.beginTag("Columns", false);
      xml += Server.HtmlEncode(newColumns);
      xml += xmlFormatter.endTag("Columns", false);

      xml += xmlFormatter.beginTag("SortBy", false);
      xml += Server.HtmlEncode(sortBy);
      xml += xmlFormatter.endTag("SortBy", false);

      xml += xmlFormatter.beginTag("RootDir", false);
      xml += Server.HtmlEncode(rootDir);
      xml += xmlFormatter.endTag("RootDir", false);

      xml += xmlFormatter.beginTag("FullPath", false);
      xml += Server.HtmlEncode(fullPath);
      xml += xmlFormatter.endTag("FullPath", false);

      xml += xmlFormatter.beginTag("RelDir", false);
      xml += Server.HtmlEncode(relDir);
      xml += xmlFormatter.endTag("RelDir", false);

      xml += xmlFormatter.beginTag("RelDir2", false);
      // RelDir2 doubles each backslash, so "\a\b" becomes "\\a\\b".
      xml += Server.HtmlEncode(relDir.Replace("\\", "\\\\"));
      xml += xmlFormatter.endTag("RelDir2", false);

      xml += xmlFormatter.beginTag("Right", false);
      xml += right;
      xml += xmlFormatter.endTag("Right", false);

      // i counts entries in the open Block (one column); n counts every entry seen so far,
      // including those on earlier pages.
      int i = 0;
      int n = 0;

      xml += xmlFormatter.beginTag("Files", true);

      foreach (object o in al)
      {
	++n;

	if (o.GetType().ToString() == "System.IO.FileInfo")
	{
	  FileInfo fileInfo = (FileInfo) o;

	  // Entry n is on page p when (p-1)*itemsPerPage < n <= p*itemsPerPage; with 30 per page, page
	  // 2 takes entries 31 to 60.
	  if (n > (curPageNo - 1) * itemsPerPage
	      && n <= curPageNo * itemsPerPage)
	  {

	    // A Block opens before a column's first entry and closes after itemsPerColumn entries, so
	    // 25 entries at 10 per column give blocks of 10, 10 and 5.
	    if (i == 0)
	    {
	      xml += xmlFormatter.beginTag("Block", true);
	    }

	    ++i;

	    xml += xmlFormatter.beginTag("File", true);

	    xml += xmlFormatter.beginTag("Type", false);
	    xml += "Type_File";
	    xml += xmlFormatter.endTag("Type", false);

	    xml += xmlFormatter.beginTag("Name", false);
	    xml += Server.HtmlEncode(fileInfo.Name);
	    xml += xmlFormatter.endTag("Name", false);

	    xml += xmlFormatter.beginTag("Name2", false);
	    // Name2 is URL-encoded for use in links, while Name is HTML-encoded for display.
	    xml += Server.UrlEncode(fileInfo.Name);
	    xml += xmlFormatter.endTag("Name2", false);

	    xml += xmlFormatter.beginTag("Size", false);
	    xml += fileInfo.Length;
	    xml += xmlFormatter.endTag("Size", false);

	    xml += xmlFormatter.beginTag("Time", false);
	    xml += fileInfo.LastWriteTime.ToString();
	    xml += xmlFormatter.endTag("Time", false);

	    xml += xmlFormatter.endTag("File", true);

	    if (i == itemsPerColumn)
	    {
	      xml += xmlFormatter.endTag("Block", true);
	      i = 0;
	    }
	  }
	}
	else
	{
	  // Folders go through the same paging and block steps as files, with Type_Dir and a Size of
	  // 0.
	  DirectoryInfo dirInfo2 = (DirectoryInfo) o;

	  if (n > (curPageNo - 1) * itemsPerPage
	      && n <= curPageNo * itemsPerPage)
	  {
	    if (i == 0)
	    {
	      xml += xmlFormatter.beginTag("Block", true);
	    }	    
	    ++i;

	    xml += xmlFormatter.beginTag("File", true);

	    xml += xmlFormatter.beginTag("Type", false);
	    xml += "Type_Dir";
	    xml += xmlFormatter.endTag("Type", false);

	    xml += xmlFormatter.beginTag("Name", false);
	    xml += Server.HtmlEncode(dirInfo2.Name);
	    xml += xmlFormatter.endTag("Name", false);

	    xml += xmlFormatter.beginTag("Name2", false);
	    xml += Server.UrlEncode(dirInfo2.Name);
	    xml += xmlFormatter.endTag("Name2", false);

	    xml += xmlFormatter.beginTag("Size", false);
	    xml += "0";
	    xml += xmlFormatter.endTag("Size", false);

	    xml += xmlFormatter.beginTag("Time", false);
	    xml += dirInfo2.LastWriteTime.ToString();
	    xml += xmlFormatter.endTag("Time", false);
	    xml += xmlFormatter.endTag("File", true);

	    if (i == itemsPerColumn)
	    {
	      xml += xmlFormatter.endTag("Block", true);
	      i = 0;
	    }
	  }
	}
	// Stops after the first entry past the current page; that entry is counted in n but not
	// written.
	if (n > curPageNo * itemsPerPage)
	{
	  break;
	}
      } // for all objects


      // Closes a last, partly filled Block; a full one was already closed in the loop, and i is 0
      // when the page wrote nothing.
      if (i < itemsPerColumn
	  && i != 0)
      {
	xml += xmlFormatter.endTag("Block", true);
      }
      xml += xmlFormatter.endTag("Files", true);

      xml += xmlFormatter.beginTag("Dirs", true);

      // Dirs lists every subfolder, unsorted and unpaged, apart from the paged Files list.
      foreach (DirectoryInfo dir  in dirs)
      {
	xml += xmlFormatter.beginTag("Dir", false);

	xml += xmlFormatter.beginTag("Name", false);
	xml += Server.HtmlEncode(dir.Name);
	xml += xmlFormatter.endTag("Name", false);

	xml += xmlFormatter.beginTag("Time", false);
	xml += dir.LastWriteTime.ToString();
	xml += xmlFormatter.endTag("Time", false);

	xml += xmlFormatter.endTag("Dir", false);
      }
      xml += xmlFormatter.endTag("Dirs", true);

      int totalThings = al.Count;
      // Rounds up: 61 entries at 30 per page give (61+29)/30 = 3 pages, and an empty folder gives
      // 0.
      int totalPages = (totalThings + itemsPerPage - 1) / itemsPerPage;

      int pageNo = curPageNo;
      // Clamps only the reported page; with 0 pages CurPage becomes 0.
      if (pageNo > totalPages)
      {
	pageNo = totalPages;
      }

      xml += xmlFormatter.beginTag("TotalItems", false);
      xml += totalThings + xmlFormatter.endTag("TotalItems", false);
      xml += xmlFormatter.beginTag("PageList", true);

      xml += xmlFormatter.beginTag("TotalPages", false);
      xml += totalPages.ToString() + xmlFormatter.endTag("TotalPages", false);

      xml += xmlFormatter.beginTag("CurPage", false);
      xml += pageNo + xmlFormatter.endTag("CurPage", false);

      // Page links come in groups of pageItems (10): page 23 is in group (23+9)/10 = 3, covering
      // pages 21 to 30.
      int curBlockNo= (pageNo + pageItems - 1) / pageItems;

      int totalBlocks = (totalPages + pageItems - 1) / pageItems;

      if (curBlockNo > 1)
      {
	// Previous points to the last page of the group before, e.g. page 20 from group 3; NO marks
	// the first group.
	int previousBlockPageNo = (curBlockNo - 1) * pageItems;

	xml += xmlFormatter.beginTag("Previous", false);
	xml += previousBlockPageNo.ToString();
	xml += xmlFormatter.endTag("Previous", false);
      }
      else
      {
	xml += xmlFormatter.beginTag("Previous", false);
	xml += "NO";
	xml += xmlFormatter.endTag("Previous", false);
      }

      if (curBlockNo < totalBlocks)
      {
	// Next points to the first page of the following group, e.g. 31 from group 3, and the number
	// is also passed as beginTag's third argument.
	int nextBlockPageNo = curBlockNo * pageItems + 1;

	xml += xmlFormatter.beginTag("Next", false, nextBlockPageNo.ToString());
	xml += nextBlockPageNo.ToString();
	xml += xmlFormatter.endTag("Next", false);
      }
      else
      {
	xml += xmlFormatter.beginTag("Next", false);
	xml += "NO";
	xml += xmlFormatter.endTag("Next", false);
      }

      xml += xmlFormatter.beginTag("Page", true);
      // Lists the current group's page numbers, cut off at totalPages: 23 pages in group 3 give 21
      // to 23, and 0 pages give group 0 and no numbers.
      for (int j = Math.Max((curBlockNo - 1) * pageItems + 1, 1); 
	   j <= Math.Min(curBlockNo * pageItems, totalPages);
	   j++)
      {
	xml += xmlFormatter.beginTag("number", false, j.ToString());
	xml += j.ToString();
	xml += xmlFormatter.endTag("number", false);
      }
      xml += xmlFormatter.endTag("Page", true);

      xml += xmlFormatter.endTag("PageList", true);

      xml += xmlFormatter.beginTag("SubDirs", true);

      string relativePath;
      // Strips the root to build the trail: root "C:\site" and fullPath "C:\site\a\b" give SubDirs
      // "a" with RelDir "\a" and "b" with RelDir "\a\b".
      relativePath = fullPath.Remove(0, rootDir.Length);
      relativePath = relativePath.Trim('\\');
      string[] dirNames = relativePath.Split('\\');
      string dirNamesRel = "";

      foreach (string dirName in dirNames)
      {
	// At the root the split yields one empty part, which is skipped, so SubDirs stays empty.
	if (dirName.Length == 0)
	{
	  continue;
	}

	dirNamesRel = dirNamesRel + "\\" + dirName;
	xml += xmlFormatter.beginTag("SubDir", true);
	xml += xmlFormatter.beginTag("Name", false);
	xml += Server.HtmlEncode(dirName);
	xml += xmlFormatter.endTag("Name", false);

	xml += xmlFormatter.beginTag("RelDir", false);
	xml += Server.HtmlEncode(dirNamesRel);
	xml += xmlFormatter.endTag("RelDir", false);

	xml += xmlFormatter.endTag("SubDir", true);
      }

      xml += xmlFormatter.endTag("SubDirs", true);
      xml += xmlFormatter.endTag("Directory", true);

      return xml;
    }

    protected override void OnInit(EventArgs e)
    {
      //
      // CODEGEN: This call is required by the ASP.NET Web Form Designer.
      //
      InitializeComponent();
      base.OnInit(e);
    }
		
    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.Set.Click += new System.EventHandler(this.Set_Click);
      this.Upload.ServerClick += new System.EventHandler(this.Upload_ServerClick);
      this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Saves the posted file under its own name in the current folder, then transfers to
    /// Browse.aspx so the listing is rebuilt.
    /// </summary>
    private void Upload_ServerClick(object sender, System.EventArgs e) 
    {
      if (File1.PostedFile != null)
      {
	// For a read-only user CheckRight transfers to the message page before anything is saved.
	CheckRight();

	string relDir = Request["RelDir"];
	if (relDir == null || relDir.Length == 0)
	{
	  relDir = "";
	}

	string rootDir;
	string dirFullPath = FullPath(relDir, out rootDir);

	string fileName = File1.PostedFile.FileName;
	int fileSize = File1.PostedFile.ContentLength;

	//
	// Check sanity
	//
	if (fileName.Length == 0)
	{
	  Message.InnerHtml = "<font color=\"red\"><b>Upload Declined:</b> No file is selected</font>";
	  return;
	}
	
	if (fileSize == 0)
	{
	  Message.InnerHtml = "<font color=\"red\"><b>Upload Declined:</b> File size equal to zero</font>";
	  return;
	}

	string shortName = fileName;
	// Browsers may send a full client path, so only the part from the last "\" or "/" on is kept:
	// "C:\docs\a.txt" yields "\a.txt", separator included.
	int pos = fileName.LastIndexOfAny(new char[] {'\\', '/'});
	if (pos != -1)
	{
	  shortName = fileName.Substring(pos);
	}

	try
	{
	  dirFullPath = dirFullPath + "\\" + shortName;
	  File1.PostedFile.SaveAs(dirFullPath);
	  bool result = true;
	  if (result)
	  {
	    Message.InnerHtml = "<br>File uploaded successfully!</b>";
	  }
	  else
	  {
	    Message.InnerHtml = "<font color=\"red\">Failed to upload " + fileName + "</font>";
	  }

	  Server.Transfer("Browse.aspx");

	}
	catch (Exception ex)
	{
	  System.Diagnostics.Trace.WriteLine("Falied to upload " + fileName + " - " + ex.ToString());
	  Message.InnerHtml = "<font color=\"red\">Falied to upload " + Server.HtmlEncode(fileName) + "</font>";
	}
      }
      else
      {
	Message.InnerHtml = "<font color=\"red\">Failed to upload the file</font>";
      }
    }

    /// <summary>
    /// Stores the layout only when both boxes hold positive integers and drops other input without
    /// a message. The redirect carries no RelDir, so the listing returns to the root.
    /// </summary>
    private void Set_Click(object sender, System.EventArgs e)
    {
      if (Utilities.IsInteger(ItemsPerColumn.Text) && Convert.ToInt32(ItemsPerColumn.Text) > 0
	  && Utilities.IsInteger(Columns.Text) && Convert.ToInt32(Columns.Text) > 0)
      {
	Session["Items"] = ItemsPerColumn.Text;
	Session["Columns"] = Columns.Text;
      }

      string url = "Browse.aspx";
      Response.Redirect(url);
    }

    /// <summary>
    /// Deletes the named file when Type is Type_File, and otherwise the named folder with
    /// everything in it; a name that leaves the folder raises an exception and is reported like any
    /// other failure.
    /// </summary>
    void Delete()
    {
      string type = Request["Type"];
      string name = Request["File"];

      string relDir = Request["RelDir"];
      if (relDir == null || relDir.Length == 0)
      {
	relDir = "";
      }

      string rootDir;
      string dirFullPath = FullPath(relDir, out rootDir);

      try
      {
	string path = dirFullPath + "\\" + name;
	if (!IsInFolder(dirFullPath, name))
	{
	  throw new ArgumentException(name);
	}
	if (type == "Type_File")
	{
	  FileInfo fileInfo = new FileInfo(path);
	  fileInfo.Delete();
	}
	else
	{
	  DirectoryInfo dirInfo = new DirectoryInfo(path);
	  dirInfo.Delete(true);
	}
      }
      catch
      {
	Message.InnerHtml = "<font color=\"red\"><b>Failed to delete " + Server.HtmlEncode(name) + " </b></font>";
      }
    }

    /// <summary>
    /// DirName packs "name=value" pairs joined by ";", e.g.
    /// "NewName=b.txt;File=a.txt;Type=Type_File". Fields other than Action, NewName and RelDir are
    /// carried into the redirect query, here "&amp;File=a.txt&amp;Type=Type_File". A pair without
    /// "=" makes nameValue[1] throw.
    /// </summary>
    void Rename()
    {
      string newName = null;
      string name = null;
      string type = null;

      string infoText = Request["DirName"];

      string[] fields = infoText.Split(';');

      string clause = null;
      foreach (string field in fields)
      {
	string[] nameValue = field.Split('=');
	string fieldName = nameValue[0];
	string fieldValue = nameValue[1];

	if (fieldName == "NewName")
	{
	  newName = fieldValue;
	}
	else if (fieldName == "File")
	{
	  name = fieldValue;
	}
	else if (fieldName == "Type")
	{
	  type = fieldValue;
	}
	if (fieldName != "Action" &&
	    fieldName != "NewName" &&
	    fieldName != "RelDir")
	{
	  clause = clause + "&" + fieldName + "=" + fieldValue;
	}
      }

      // Both names are needed; without either, nothing is renamed and the page renders as usual.
      if (newName == null ||
	  name == null)
      {
	return;
      }

      string oldPath = DirFullPath + "\\" + name;
      string newPath = DirFullPath + "\\" + newName;

      string relDir = Request["RelDir"];

      try
      {
	// Both the old and the new name must stay in the current folder.
	if (!IsInFolder(DirFullPath, name) || !IsInFolder(DirFullPath, newName))
	{
	  throw new ArgumentException(newName);
	}
	if (type == "Type_File")
	{
	  File.Move(oldPath, newPath);
	}
	else
	{
	  Directory.Move(oldPath, newPath);
	}

	string url = "Browse.aspx?RelDir=" + relDir + clause;
	Response.Redirect(url);
      }
      catch
      {
	Message.InnerHtml = "<font color=\"red\"><b>Failed to rename: " + Server.HtmlEncode(name) + " to " + Server.HtmlEncode(newName) + " </b></font>";
      }
    }

    /// <summary>
    /// Creates a subfolder named by DirName under the current folder and redirects back to it; an
    /// empty name does nothing, and CreateSubdirectory throws for a name leading outside the
    /// folder, which shows the failure message.
    /// </summary>
    void CreateDir()
    {
      string name = Request["DirName"];
      if (name.Length == 0)
      {
	return;
      }

      string path = DirFullPath;
      DirectoryInfo dirInfo = new DirectoryInfo(path);
      // If the current folder does not exist, the request goes on with no message.
      if (dirInfo.Exists)
      {
	try
	{
	  dirInfo.CreateSubdirectory(name);
	  string url = "Browse.aspx?RelDir=" + RelDir;
	  Response.Redirect(url);
	}
	catch
	{
	  Message.InnerHtml = "<font color=\"red\"><b>Failed to create directory: " + Server.HtmlEncode(name) + " </b></font>";
	}
      }
    }

    /// <summary>
    /// Gives an empty string when RelDir is missing, which FullPath turns into the root.
    /// </summary>
    string RelDir
    {
      get
      {
	string relDir = Request["RelDir"];
	if (relDir == null || relDir.Length == 0)
	{
	  relDir = "";
	}
	return relDir;
      }
    }

    /// <summary>
    /// Recomputed on every read, so Rename resolves it through FullPath several times.
    /// </summary>
    string DirFullPath
    {
      get
      {
	string rootDir;
	string dirFullPath = FullPath(RelDir, out rootDir);
	return dirFullPath;
      }
    }

    /// <summary>
    /// Keeps a user with an assigned Dir inside root plus that Dir, transferring to Browse.aspx
    /// with RelDir set to Dir when the resolved folder does not start with it. With Dir "\team",
    /// RelDir "\other" resolves to root\other, so the user lands in \team. An empty Dir allows the
    /// whole root, and the result is always true.
    /// </summary>
    bool SecurityCheck()
    {
      string relDir = RelDir;

      SortedList userMap = (SortedList) Application["UserMap"];
      string userName = User.Identity.Name;
      User user = (User) userMap[userName];

      string dir = user.Dir;
      string rootDir;
      int pos = System.IO.Path.GetFullPath(FullPath(relDir, out rootDir) + "\\").IndexOf(System.IO.Path.GetFullPath(rootDir + dir + "\\"));
      if (pos != 0 &&
	  dir.Length != 0)
	{
	  Server.Transfer("Browse.aspx?RelDir=" + dir);	
	}
      return true;
    }
  }

  //
  // Dir info class to be stored in session during copy & paste operation
  //
  public class DirInfo
  {
    /// <summary>
    /// Paste reads back the type, folder and name recorded here by the copy action.
    /// </summary>
    public DirInfo(string type, string path, string file)
    {
      this.type = type;
      relDir = path;
      fileName = file;
    }
    private string relDir;
    public string RelDir
    {
      get 
      {
	return relDir;
      }
    }
    private string type;
    public string Type
    {
      get
      {
	return type;
      }
    }
    private string fileName;
    public string FileName
    {
      get 
      {
	return fileName;
      }
    }
  }

  //
  // Compare for sort
  //
  public class MyCompare : IComparer
  {
    public enum TYPE
    {
      NAME,
      SIZE,
      TIME
    }
    private TYPE comparator;
    /// <summary>
    /// Any other value, null included, sorts by name.
    /// </summary>
    public MyCompare(string type)
    {
      if (type == "Time")
      {
	comparator = TYPE.TIME;
      }
      else if (type == "Size")
      {
	comparator = TYPE.SIZE;
      }
      else
      {
	comparator = TYPE.NAME;
      }
    }

    /// <summary>
    /// Reads the chosen key from each side and compares it; under Size every folder counts as 0 and
    /// ties with empty files, and under Name String.Compare uses the current culture.
    /// </summary>
    int IComparer.Compare(object x, object y)
    {
      string xName = "";
      string yName = "";

      long xLength = 0;
      long yLength = 0;

      // These defaults never decide a result, because the TIME case sets both times for files and
      // folders alike.
      DateTime xTime = DateTime.Now;
      DateTime yTime = DateTime.Now;

      string typeX = x.GetType().ToString();
      if (typeX == "System.IO.FileInfo")
      {
	switch (comparator)
	{
	  case TYPE.NAME:
	    xName = ((FileInfo) x).Name;
	    break;
	  case TYPE.SIZE:
	    xLength = ((FileInfo) x).Length;
	    break;
	  case TYPE.TIME:
	    xTime = ((FileInfo) x).LastWriteTime;
	    break;
	}
      }
      else
      {
	switch (comparator)
	{
	  case TYPE.NAME:
	    xName = ((DirectoryInfo) x).Name;
	    break;
	  case TYPE.SIZE:
	    xLength = 0;
	    break;
	  case TYPE.TIME:
	    xTime = ((DirectoryInfo) x).LastWriteTime;
	    break;
	}
      }
 
      string typeY = y.GetType().ToString();
      if (typeY == "System.IO.FileInfo")
      {
	switch (comparator)
	{
	  case TYPE.NAME:
	    yName = ((FileInfo) y).Name;
	    break;
	  case TYPE.SIZE:
	    yLength = ((FileInfo) y).Length;
	    break;
	  case TYPE.TIME:
	    yTime = ((FileInfo) y).LastWriteTime;
	    break;
	}
      }
      else
      {
	switch (comparator)
	{
	  case TYPE.NAME:
	    yName = ((DirectoryInfo) y).Name;
	    break;
	  case TYPE.SIZE:
	    yLength = 0;
	    break;
	  case TYPE.TIME:
	    yTime = ((DirectoryInfo) y).LastWriteTime;
	    break;
	}
      }

      int ret = 0;
      switch (comparator)
      {
	case TYPE.NAME:
	  ret = String.Compare(xName, yName);
	  break;
	case TYPE.SIZE:
	  if (xLength < yLength)
	  {
	    ret = -1;
	  }
	  else if (xLength > yLength)
	  {
	    ret = 1;
	  }
	  break;
	case TYPE.TIME:
	  ret = 0;
	  if (xTime < yTime)
	  {
	    ret = -1;
	  }
	  else if (xTime > yTime)
	  {
	    ret = 1;
	  }
	  break;
      }
      return ret;
    }
  }
} // namespace SiteMan
