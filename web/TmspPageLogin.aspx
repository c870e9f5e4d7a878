<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageLogin" %>
<%@ Register TagPrefix="uc" TagName="Login" Src="~/TmspUCLogin.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:Login ID="usrctrlLogin" runat="server" />
</asp:Content>
