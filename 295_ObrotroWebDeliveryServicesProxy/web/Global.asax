<%@ Application Inherits="Obrotro.Web.DeliveryServicesProxy.MvcApplication" Language="C#" %>
