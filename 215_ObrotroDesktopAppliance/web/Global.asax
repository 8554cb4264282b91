<%@ Application Inherits="Obrotro.DesktopAppliance.MvcApplication" Language="C#" %>
