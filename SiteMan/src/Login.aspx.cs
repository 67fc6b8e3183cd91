/*
 * Handles sign-in: the page shows diagnostic details and any start-up error, then checks the
 * submitted name and password against the user map loaded at start-up. A correct password leads to
 * a machine check by client address and a concurrent-session check, both kept in Application state
 * under Application.Lock, before forms authentication issues the login cookie. A first request
 * carrying UserID and Password values submits the form straight away. Logout removes the session
 * from the same SessionMap.
 */
namespace SiteMan
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.Security;

	public class Login : System.Web.UI.Page
	{
		#region Member Variables
		protected System.Web.UI.WebControls.Button Submit;
		protected System.Web.UI.WebControls.TextBox UserID;
		protected System.Web.UI.WebControls.TextBox UserPass;
		protected System.Web.UI.WebControls.CheckBox PersistForms;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator2;
		protected System.Web.UI.WebControls.Label Msg;
		protected System.Web.UI.WebControls.Label Version;
		protected System.Web.UI.WebControls.Label SystemID;
		protected System.Web.UI.WebControls.Label StoreName;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		#endregion Member Variables

		private void Page_Load(object sender, System.EventArgs e)
		{
			Version.Text = Environment.Version.ToString();
			System.Diagnostics.Trace.WriteLine("The version of .net : " + Environment.Version.ToString());

			SystemID.Text = Security.SystemID;
			System.Diagnostics.Trace.WriteLine("The system ID : " + Security.SystemID);

			SortedList userMap = (SortedList)Application["UserMap"];
			System.Diagnostics.Trace.WriteLine("There are total " + userMap.Count + "users");

			if (Trace.IsEnabled)
			{
				Trace.Write("System ID : " + Security.SystemID);
				Trace.Write("Token Type : " + (string)Application["TokenType"]);
				Trace.Write("Maximum Machines : " + (int)Application["Max_Machines"]);
				Trace.Write("Maximum Licenses : " + (int)Application["Max_Licenses"]);
				Trace.Write("Number of users : " + userMap.Count);
			}

			// Check Errors
			string error = Application["SystemError"] is ErrorMessage ? ((ErrorMessage)Application["SystemError"]).Message : (string)Application["SystemError"];
			if (error != null)
				Msg.Text = error;

			// regist Submit as default button, when the form is submitted by javascript
			this.Page.RegisterHiddenField("__EVENTTARGET", Submit.ClientID); 

			// On the first request, UserID and Password values from the query string or form log
			// in directly without showing the form.
			if (!IsPostBack)
			{
				string userName = Request["UserID"];
				string password = Request["Password"];
				if (userName != null && password != null)
				{
					UserID.Text = userName;
					UserPass.Text = password;
					Submit_Click(sender, e);
				}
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
			this.Submit.Click += new System.EventHandler(this.Submit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Private Methods
		private bool CheckLicenses()
		{
			// The lock makes the check-and-add on the shared machine list atomic across concurrent
			// logins.
			Application.Lock();
			ArrayList machines = (ArrayList)Application["Machines"];
			if (machines == null)
			{
				machines = new ArrayList();
				Application["Machines"] = machines;
			}

			// look up user hostname and decide if it exist in the array
			string userAddress = Request.UserHostAddress;
			// A known address always passes; a new one is admitted while fewer than Max_Machines
			// are listed, e.g. with Max_Machines 2 and two addresses stored, a third address is
			// refused.
			if (!machines.Contains(userAddress))
			{
				int maxMachines = (int)Application["Max_Machines"];
				if (machines.Count < maxMachines)
				{
					// store this machine
					machines.Add(userAddress);
				}
				else
				{
					// Unlocked before Server.Transfer, which ends processing of this page, so the
					// lock is not left held.
					Application.UnLock();
					Server.Transfer("Common/Message.aspx?Message=Licenses_Exceed&Max_Licenses=" + maxMachines);
					return false;
				}
			}

			Application.UnLock();
			return true;
		}

		private bool AddSession()
		{
			Application.Lock();
			SessionMap sessions = (SessionMap)Application["SessionMap"];
			if (sessions == null)
			{
				// Created on the first login with Max_Licenses as its capacity.
				sessions = new SessionMap((int)Application["Max_Licenses"]);
				Application["SessionMap"] = sessions;
			}

			// Add refreshes an existing session or admits a new one, and returns false when the
			// map is full and no idle session can be evicted.
			bool bFlag = sessions.Add(this.Session.SessionID, System.DateTime.Now);
			Application.UnLock();
			return bFlag;
		}
		#endregion Private Methods

		#region Event Handlers
		private void Submit_Click(object sender, System.EventArgs e)
		{
			object error = Application["SystemError"];
			if (error != null)
				Server.Transfer("Common/Message.aspx");

			// Lower-cased to match the keys LoadUsers stores; the password is compared
			// case-sensitively after trimming.
			string userName = UserID.Text.Trim().ToLower();
			string password = UserPass.Text.Trim();

			// look up the user list
			SortedList userMap = (SortedList)Application["UserMap"];
			User user = (User)userMap[userName];
			if (userMap != null && user != null)
			{
				if (user.Password == password)
				{
					CheckLicenses();
					bool bFlag = AddSession();
					// Only when a licence slot is granted does RedirectFromLoginPage issue the
					// cookie, which is persistent if the box is checked.
					if (bFlag)
						FormsAuthentication.RedirectFromLoginPage(userName, PersistForms.Checked);
					else
					{
						SessionMap sessions = (SessionMap)Application["SessionMap"];
						Msg.Text = "The current number of licenses using are " + sessions.Count + ". This will exceed the limit("
							+ (int)Application["Max_Licenses"] + "), please purchase more licenses";
					}
				}
				else
				{
					Msg.Text = "Invalid Credentials: Please try again.";
				}
			}
			else
			{
				Msg.Text = "Invalid Credentials: Please try again.";
			}
		}
		#endregion Event Handlers
	}
}
