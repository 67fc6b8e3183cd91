namespace SiteMan
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class Message : System.Web.UI.Page
	{
		#region Member Variables
		protected System.Web.UI.WebControls.Label Msg;
		protected System.Web.UI.WebControls.HyperLink Back;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		#endregion Member Variables

		/// <summary>
		/// Known codes map to fixed texts; UseThisMsg is HTML-encoded; otherwise the
		/// application-wide SystemError is shown.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			string message = Request.QueryString["Message"];
			string useThisMsg = Request.QueryString["UseThisMsg"];
			if (message == "Licenses_Exceed")
			{
				string max = Request.QueryString["Max_Licenses"];
				Msg.Text = "The limit of licenses is reached" + (max != null ? " (" + max + ")" : "")
					+ ", please purchase more licenses";
			}
			else if (message == "Read_Only")
				Msg.Text = "You have the read right only, you can not change any file or directory";
			else if (message == "Nothing_to_Paste")
				Msg.Text = "Nothing to paste, please copy a file or a directory first";
			else if (message == "Illegal_Paste")
				Msg.Text = "A directory can not be pasted into itself";
			else if (useThisMsg != null)
				Msg.Text = Server.HtmlEncode(useThisMsg);
			else
			{
				// the system error is a string or an ErrorMessage
				object error = Application["SystemError"];
				ErrorMessage errorMessage = error as ErrorMessage;
				// A value that is neither an ErrorMessage nor a string makes the cast throw; a
				// null value leaves the label empty.
				Msg.Text = errorMessage != null ? errorMessage.Message : (string)error;
			}

			System.Diagnostics.Trace.WriteLine("Message : " + Msg.Text);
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
