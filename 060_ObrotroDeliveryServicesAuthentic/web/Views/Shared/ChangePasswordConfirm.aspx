<%@ Page Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views.ChangePasswordConfirm, Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="System.Web.Mvc.Html" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views" %><AuthenticateResponse xmlns="http://obrotro.com/authentication/response/1">
  <Status><%: ClientStatus %></Status>
  <Result><%: ClientResult %></Result>
  <StateContext />
  <AuthenticationRequirements>
    <PostBack><%: ActionUrl %></PostBack>
    <Requirements>
<% Html.RenderPartial("LabelRequirement", new FormsViewLabel { Type = "confirmation", Text = Localise(ExplicitFormsMessages.ChangePasswordConfirmTextKey) }); %>
<% Html.RenderPartial("ButtonRequirement", new FormsViewButton { Id = ExplicitFormsViewConstants.ChangePasswordConfirmButtonId, Text = Localise(ExplicitFormsMessages.ChangePasswordConfirmButtonTextKey) }); %>
    </Requirements>
  </AuthenticationRequirements>
</AuthenticateResponse>
