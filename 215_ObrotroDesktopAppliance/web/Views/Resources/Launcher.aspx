<%@ Page Language="C#" Inherits="Obrotro.DesktopAppliance.Helpers.ProxyFormsViewBase" %>
<% var data = Model as Obrotro.DesktopAppliance.Models.ResourcesViewData ?? new Obrotro.DesktopAppliance.Models.ResourcesViewData(); %>
<?xml version="1.0" encoding="utf-8"?>
<data pageid="launcher">
  <launch status="<%: data.LaunchStatus %>" success="<%: data.Success ? "true" : "false" %>" launcherUrl="<%: data.LauncherUrl %>" launchUrl="<%: data.LaunchUrl %>" launchErrorUrl="<%: data.LaunchErrorUrl %>" icoLaunch="<%: data.IcoLaunch ? "true" : "false" %>" pollInterval="<%: data.PollIntervalSeconds %>" restartable="<%: data.Restartable %>" iconId="<%: data.IconId %>" csrfToken="<%: data.CsrfToken %>" messageKey="<%: data.MessageKey %>" recoverable="<%: data.Recoverable %>"><%= data.Message %></launch>
<% if (data.Desktops != null) { %>  <desktops>
<% foreach (var desktop in data.Desktops.Resources) { %>    <desktop id="<%: desktop.Id %>" name="<%: desktop.Name %>" iconId="<%: desktop.IconId %>" />
<% } %>  </desktops>
<% } %></data>
