<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.MessageRequirement, Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %>
<% foreach (var message in Model) { %>
      <Requirement>
        <Credential><Type>none</Type></Credential>
        <Label><Text><%: Localise(message.Key) %></Text><Type><%: message.Type %></Type><HighlightFields><% foreach (var id in message.Ids) { %><CredentialID><%: id %></CredentialID><% } %></HighlightFields></Label>
      </Requirement>
<% } %>
