namespace SiteMan 
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class Logout : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs only on the first request, not on postbacks.
			if (!IsPostBack)
			{
				// remove current Session
				SessionMap sessions = (SessionMap)Application["SessionMap"];
				// Drop the entry first so its slot counts against the SessionMap upper bound no
				// longer. Response.Redirect ends the response, so nothing placed after it would
				// run.
				if (sessions != null)
					sessions.Remove(this.Session.SessionID);

				System.Web.Security.FormsAuthentication.SignOut();
				Response.Redirect("Login.aspx");
			}
		}

		#region Web Form Designer generated code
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
		#endregion
	}
}
