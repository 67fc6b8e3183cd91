<%@ Page Language="C#" AutoEventWireup="false" Inherits="SiteMan.Browse" %>
<html>
  <head>
    <title>SiteMan</title>
    <script type="text/javascript">
      function Post(action, dirName)
      {
        var form = document.getElementById("Form1");
        form.Action.value = action;
        form.DirName.value = dirName;
        form.action = "Browse.aspx?RelDir=" + encodeURIComponent(document.getElementById("RelDir").value);
        form.submit();
      }

      function CreateFolder()
      {
        var name = prompt("Name of the new folder:", "");
        if (name)
          Post("create", name);
      }

      function Rename(type, name)
      {
        var newName = prompt("Rename " + name + " to:", name);
        if (newName && newName != name)
          Post("rename", "NewName=" + newName + ";File=" + name + ";Type=" + type);
      }
    </script>
  </head>
  <body>
    <form id="Form1" method="post" enctype="multipart/form-data" runat="server">
      <input type="hidden" name="Action" value="">
      <input type="hidden" name="DirName" value="">
      <p>
        <asp:HyperLink id="Home" runat="server">Home</asp:HyperLink> |
        <a href="Logout.aspx">Logout</a>
      </p>
      <asp:PlaceHolder id="PlaceHolder1" runat="server" />
      <div id="Message" runat="server"></div>
      <asp:Xml id="DirList1" runat="server" />
      <p>
        Columns: <asp:TextBox id="Columns" runat="server" Columns="3" Text="3" />
        Items per column: <asp:TextBox id="ItemsPerColumn" runat="server" Columns="3" Text="10" />
        <asp:Button id="Set" runat="server" Text="Set" />
      </p>
      <p>
        <input type="file" id="File1" runat="server">
        <input type="submit" id="Upload" runat="server" value="Upload">
        <input type="button" id="Create" runat="server" value="New Folder" onclick="CreateFolder()">
      </p>
    </form>
  </body>
</html>
