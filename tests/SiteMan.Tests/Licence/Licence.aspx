<%@ Page Language="C#" %>
<script runat="server">
	// test only: leaves the application as a valid licence would
	void Page_Load(object sender, EventArgs e)
	{
		Application.Lock();
		Application.Remove("SystemError");
		Application["Max_Licenses"] = Convert.ToInt32(Request["Licenses"]);
		Application["Max_Machines"] = Convert.ToInt32(Request["Machines"]);
		Application.Remove("SessionMap");
		Application.Remove("Machines");
		Application.UnLock();
		Response.Write("OK");
	}
</script>
