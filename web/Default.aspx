<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/TmspMasterPage.master" Inherits="WelreRia.Default" %>
<asp:Content ID="Contenido" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
</asp:Content>
