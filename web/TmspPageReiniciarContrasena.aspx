<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageReiniciarContrasena" %>
<%@ Register TagPrefix="uc" TagName="ReiniciarContrasena" Src="~/TmspUCReiniciarContrasena.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:ReiniciarContrasena ID="usrctrlReiniciarContrasena" runat="server" />
</asp:Content>
