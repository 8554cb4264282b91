<%@ Application Inherits="Obrotro.DeliveryServices.WebApplication.MvcApplication" Language="C#" %>
