<%@ Page Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Failure, Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %><AuthenticateResponse xmlns="http://obrotro.com/authentication/response/1">
  <Status><%: ClientStatus %></Status>
  <Result><%: ClientResult %></Result>
  <LogMessage><%: ClientLogMessage %></LogMessage>
</AuthenticateResponse>
