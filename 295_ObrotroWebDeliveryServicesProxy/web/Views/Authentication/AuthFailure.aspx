<%@ Page Language="C#" Inherits="Obrotro.Web.AuthControllers.Helpers.ProxyFormsViewBase" %>
<?xml version="1.0" encoding="utf-8"?>
<authenticationResult result="<%= ViewData["Result"] %>" message="<%= ViewData["Message"] %>" />
