<%@ Page Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.ExplicitFeature.Views.ExplicitForms.Authenticate, Obrotro.DeliveryServices.Authentication.ExplicitFeature" %><%@ Import Namespace="System.Web.Mvc.Html" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views" %><AuthenticateResponse xmlns="http://obrotro.com/authentication/response/1">
  <Status><%: ClientStatus %></Status>
  <Result><%: ClientResult %></Result>
  <StateContext />
  <AuthenticationRequirements>
    <PostBack><%: ActionUrl %></PostBack>
    <CancelPostBack><%: CancelUrl %></CancelPostBack>
    <CancelButtonText><%: Localise(ExplicitFormsMessages.CancelButtonTextKey) %></CancelButtonText>
    <Requirements>
<% Html.RenderPartial("MessageRequirement", ErrorMessages); %>
<% Html.RenderPartial("TextboxRequirement", new FormsViewTextbox { Id = ExplicitFormsViewConstants.UsernameId, SaveId = ExplicitFormsViewConstants.UsernameSaveId, Type = "username", Text = Localise(UsernameKey), AssistiveText = AssistiveTextKey == null ? null : Localise(AssistiveTextKey), Value = Username ?? string.Empty }); %>
<% if (ShowDomainField) { Html.RenderPartial("DomainRequirement", new ExplicitFormsDomain { Visible = true, Value = SelectedDomain, Domains = Domains }); } %>
<% Html.RenderPartial("TextboxRequirement", new FormsViewTextbox { Id = ExplicitFormsViewConstants.PasswordId, SaveId = ExplicitFormsViewConstants.PasswordSaveId, Type = "password", Text = Localise(ExplicitFormsMessages.PasswordLabelKey), Secret = true, Constraint = PasswordConstraint }); %>
<% Html.RenderPartial("SaveCredentialsRequirement", SaveCredentials); %>
<% Html.RenderPartial("ButtonRequirement", new FormsViewButton { Id = ExplicitFormsViewConstants.LoginButtonId, Text = Localise(ExplicitFormsMessages.LoginButtonTextKey) }); %>
    </Requirements>
  </AuthenticationRequirements>
</AuthenticateResponse>
