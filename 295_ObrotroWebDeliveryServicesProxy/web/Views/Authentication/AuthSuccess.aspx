<%@ Page Language="C#" Inherits="Obrotro.Web.AuthControllers.Helpers.ProxyFormsViewBase" %>
<?xml version="1.0" encoding="utf-8"?>
<authenticationResult result="success" authType="<%= ViewData["AuthType"] %>" isChangePasswordEnabled="<%= ViewData["IsChangePasswordEnabled"] %>" isExpiryNotificationEnabled="<%= ViewData["IsExpiryNotificationEnabled"] %>" timeRemaining="<%= ViewData["TimeRemaining"] %>" />
