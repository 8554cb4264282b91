<%@ Page Language="C#" Inherits="Obrotro.DesktopAppliance.Helpers.ProxyFormsViewBase" %>
<?xml version="1.0" encoding="utf-8"?>
<data pageid="home">
  <home authMethod="<%: ViewData["AuthMethod"] %>" useEmbeddedSmartcardSso="<%: ViewData["UseEmbeddedSmartcardSso"] %>" embeddedSmartcardSsoPinTimeout="<%: ViewData["EmbeddedSmartcardSsoPinTimeout"] %>" />
</data>
