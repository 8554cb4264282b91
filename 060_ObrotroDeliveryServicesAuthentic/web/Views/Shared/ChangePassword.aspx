<%@ Page Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views.ChangePassword, Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="System.Web.Mvc.Html" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views" %><AuthenticateResponse xmlns="http://obrotro.com/authentication/response/1">
  <Status><%: ClientStatus %></Status>
  <Result><%: ClientResult %></Result>
  <StateContext />
  <AuthenticationRequirements>
    <PostBack><%: ActionUrl %></PostBack>
    <CancelPostBack><%: CancelUrl %></CancelPostBack>
    <CancelButtonText><%: Localise(ExplicitFormsMessages.CancelButtonTextKey) %></CancelButtonText>
    <Requirements>
<% Html.RenderPartial("LabelRequirement", new FormsViewLabel { Type = "heading", Text = Localise(ExplicitFormsMessages.ChangePasswordHeadingKey) }); %>
<% Html.RenderPartial("LabelRequirement", new FormsViewLabel { Type = "plain", Text = Localise(InfoText, Username) }); %>
<% Html.RenderPartial("MessageRequirement", ErrorMessages); %>
<% Html.RenderPartial("TextboxRequirement", new FormsViewTextbox { Id = ExplicitFormsViewConstants.OldPasswordId, Type = "password", Text = Localise(ExplicitFormsMessages.OldPasswordLabelKey), Secret = true, Constraint = PasswordConstraint }); %>
<% Html.RenderPartial("TextboxRequirement", new FormsViewTextbox { Id = ExplicitFormsViewConstants.NewPasswordId, Type = "newpassword", Text = Localise(ExplicitFormsMessages.NewPasswordLabelKey), Secret = true, Constraint = PasswordConstraint }); %>
<% Html.RenderPartial("TextboxRequirement", new FormsViewTextbox { Id = ExplicitFormsViewConstants.ConfirmPasswordId, Type = "newpassword", Text = Localise(ExplicitFormsMessages.ConfirmPasswordLabelKey), Secret = true, Constraint = PasswordConstraint }); %>
<% Html.RenderPartial("ButtonRequirement", new FormsViewButton { Id = ExplicitFormsViewConstants.ChangePasswordButtonId, Text = Localise(ExplicitFormsMessages.ChangePasswordButtonTextKey) }); %>
    </Requirements>
  </AuthenticationRequirements>
</AuthenticateResponse>
