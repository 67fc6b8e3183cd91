<%@ Page Language="C#" AutoEventWireup="false" Inherits="SiteMan.Default" %>
<html>
  <body>
    <form id="Form1" method="post" runat="server">
    </form>
  </body>
</html>
