<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.TextboxRequirement, Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %>
      <Requirement>
        <Credential><ID><%: Model.Id %></ID><SaveID><%: Model.SaveId %></SaveID><Type><%: Model.Type %></Type></Credential>
        <Label><Text><%: Model.Text %></Text><Type>plain</Type></Label>
        <Input>
          <AssistiveText><%: Model.AssistiveText %></AssistiveText>
          <Text><Secret><%: Model.Secret ? "true" : "false" %></Secret><ReadOnly><%: Model.ReadOnly ? "true" : "false" %></ReadOnly><InitialValue><%: Model.Value %></InitialValue><Constraint><%: Model.Constraint %></Constraint></Text>
        </Input>
      </Requirement>
