<%@ Page Language="C#" Inherits="Obrotro.DesktopAppliance.Helpers.ProxyFormsViewBase" %>
<?xml version="1.0" encoding="utf-8"?>
<data pageid="login">
  <login success="<%: ViewData["Success"] %>" multiDesktop="<%: ViewData["MultiDesktop"] %>" />
</data>
