namespace SiteMan
{
  using System;

  /// <summary>
  /// Entry page that only forwards each request.
  /// </summary>
  public class Default : System.Web.UI.Page
  {
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    private void Page_Load(object sender, System.EventArgs e)
    {
      string url = "Browse.aspx";
      // Browse.aspx runs on the server in place of this page, so the browser still shows this URL;
      // nothing after this executes.
      Server.Transfer(url);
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
      this.Load += new System.EventHandler(this.Page_Load);

    }
  }
}
