<%@ Page Language="C#" AutoEventWireup="false" Inherits="SiteMan.Message" %>
<html>
  <head>
    <title>SiteMan - Message</title>
  </head>
  <body>
    <form id="Form1" method="post" runat="server">
      <p><asp:Label id="Msg" runat="server" ForeColor="Red" /></p>
      <p><asp:HyperLink id="Back" runat="server" NavigateUrl="~/Browse.aspx">Back to SiteMan</asp:HyperLink></p>
    </form>
  </body>
</html>
