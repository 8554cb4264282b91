<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.RadioButtonRequirement, Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %>
      <Requirement>
        <Credential><ID><%: Model.Id %></ID><Type><%: Model.Type %></Type></Credential>
        <Label><Type>none</Type></Label>
        <Input><AssistiveText><%: Model.AssistiveText %></AssistiveText><RadioButton><DisplayValues><% foreach (var button in Model.Buttons) { %><DisplayValue><Display><%: button.Text %></Display><Value><%: button.Value %></Value></DisplayValue><% } %></DisplayValues></RadioButton></Input>
      </Requirement>
