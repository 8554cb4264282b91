<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" ContentType="text/xml" %><?xml version="1.0" encoding="utf-8"?>
<%-- The PNAgent config document: where a PNAgent client sends its requests (the store's urls of the
     routes of the logon method the site offers), how it logs on and whether it may change passwords. --%>
<% string requests = ViewData["StoreBaseUrl"] + ("sson".Equals(ViewData["LogonMethod"]) ? "/PNAgent/Integrated/" : "/PNAgent/"); %>
<PNAgentConfiguration>
  <Requests>
    <Enumerate><%: requests %>Enumerate</Enumerate>
    <Launch><%: requests %>Launch</Launch>
    <DesktopControl><%: requests %>DesktopControl</DesktopControl>
    <Reconnect><%: requests %>Reconnect</Reconnect>
  </Requests>
  <Logon>
    <LogonMethod><%: ViewData["LogonMethod"] %></LogonMethod>
    <EnableKerberos><%: ViewData["EnableKerberos"] %></EnableKerberos>
  </Logon>
  <ChangePassword>
    <Allowed><%: ViewData["ChangePasswordAllowed"] %></Allowed>
    <Method><%: ViewData["ChangePasswordMethod"] %></Method>
<% if (ViewData["ChangePasswordUrl"] != null) { %>    <Location><%: ViewData["ChangePasswordUrl"] %></Location>
<% } %>  </ChangePassword>
</PNAgentConfiguration>
