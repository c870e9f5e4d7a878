<%@ Control Language="C#" AutoEventWireup="true" Inherits="JalreVo.TmspUCLista" %>
<asp:Label ID="lblDescItem" runat="server" />
<asp:TextBox ID="txtbxItem" runat="server" />
<asp:Button ID="btnAdicionar" runat="server" Text="Agregar" OnClick="btnAdicionar_Click" />
<asp:Button ID="btnRemover" runat="server" Text="Quitar" OnClick="btnRemover_Click" CausesValidation="false" />
<div><asp:ListBox ID="lstbxItems" runat="server" Rows="5" /></div>
