<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.ButtonRequirement, Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %>
      <Requirement>
        <Credential><ID><%: Model.Id %></ID><Type>none</Type></Credential>
        <Label><Type>none</Type></Label>
        <Input><AssistiveText><%: Model.AssistiveText %></AssistiveText><Button><%: Model.Text %></Button></Input>
      </Requirement>
