<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.TmspPageAcercaDe" %>
<%@ Register TagPrefix="uc" TagName="AcercaDe" Src="~/TmspUCAcercaDe.ascx" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
  <uc:AcercaDe ID="usrctrlAcercaDe" runat="server" />
</asp:Content>
