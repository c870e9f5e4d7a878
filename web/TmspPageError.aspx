<%@ Page Language="C#" AutoEventWireup="true" Inherits="WelreRia.TmspPageError" %>
<%@ Register TagPrefix="uc" TagName="Error" Src="~/TmspUCError.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
  <meta charset="utf-8" />
  <title>Error</title>
  <link href="css/TmspPageMaster-min.css" rel="stylesheet" type="text/css" />
</head>
<body>
  <form id="form1" runat="server">
    <uc:Error ID="usrctrlError" runat="server" />
  </form>
</body>
</html>
