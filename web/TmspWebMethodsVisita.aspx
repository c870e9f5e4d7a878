<%@ Page Language="C#" AutoEventWireup="true" Inherits="WelreRia.TmspWebMethodsVisita" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Tickets</title></head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager" runat="server" EnablePageMethods="true" />
  </form>
</body>
</html>
