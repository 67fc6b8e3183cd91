<%@ Page Language="C#" AutoEventWireup="false" Inherits="SiteMan.Login" %>
<html>
  <head>
    <title>SiteMan - Login</title>
  </head>
  <body>
    <form id="Form1" method="post" runat="server">
      <h3>SiteMan</h3>
      <p><asp:Label id="Msg" runat="server" ForeColor="Red" /></p>
      <table>
        <tr>
          <td>User:</td>
          <td><asp:TextBox id="UserID" runat="server" /></td>
          <td><asp:RequiredFieldValidator id="Requiredfieldvalidator1" runat="server" ControlToValidate="UserID" Display="Static" ErrorMessage="*" /></td>
        </tr>
        <tr>
          <td>Password:</td>
          <td><asp:TextBox id="UserPass" runat="server" TextMode="Password" /></td>
          <td><asp:RequiredFieldValidator id="Requiredfieldvalidator2" runat="server" ControlToValidate="UserPass" Display="Static" ErrorMessage="*" /></td>
        </tr>
        <tr>
          <td></td>
          <td><asp:CheckBox id="PersistForms" runat="server" Text="Remember me" /></td>
        </tr>
        <tr>
          <td></td>
          <td><asp:Button id="Submit" runat="server" Text="Login" /></td>
        </tr>
      </table>
      <p>.NET version: <asp:Label id="Version" runat="server" /><br>
      System ID: <asp:Label id="SystemID" runat="server" /></p>
    </form>
  </body>
</html>
