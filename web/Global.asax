<%@ Application Language="C#" Inherits="WelreRia.Global" %>
