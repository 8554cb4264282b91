<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views.SaveCredentialsRequirement, Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.FormsProtocol.Views" %>
      <Requirement>
        <Credential><ID><%: FormsViewConstants.SaveCredentialsCheckBoxId %></ID><Type>savecredentials</Type></Credential>
        <Label><Text><%: Localise(ExplicitFormsMessages.SaveCredentialsLabelKey) %></Text><Type>plain</Type></Label>
        <Input><CheckBox><InitialValue><%: Model %></InitialValue></CheckBox></Input>
      </Requirement>
