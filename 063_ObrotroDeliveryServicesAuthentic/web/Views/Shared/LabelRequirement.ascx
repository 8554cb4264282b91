<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.LabelRequirement, Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %>
      <Requirement>
        <Credential><Type>none</Type></Credential>
        <Label><Text><%: Model.Text %></Text><Type><%: Model.Type %></Type></Label>
      </Requirement>
