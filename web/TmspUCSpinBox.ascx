<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCSpinBox" %>
<asp:TextBox ID="txtbxSpinControl" runat="server" Columns="6" />
