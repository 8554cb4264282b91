<%@ Control Language="C#" Inherits="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views.DomainRequirement, Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon" %><%@ Import Namespace="Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views" %>
      <Requirement>
        <Credential><ID><%: ExplicitFormsViewConstants.DomainId %></ID><SaveID><%: ExplicitFormsViewConstants.DomainSaveId %></SaveID><Type>domain</Type></Credential>
        <Label><Text><%: Localise(ExplicitFormsMessages.DomainLabelKey) %></Text><Type>plain</Type></Label>
        <Input>
<% if (Model.IsComboBox) { %>
          <ComboBox><InitialSelection><%: Model.Value %></InitialSelection><DisplayValues><% foreach (var domain in Model.Domains) { %><DisplayValue><Display><%: domain %></Display><Value><%: domain %></Value></DisplayValue><% } %></DisplayValues></ComboBox>
<% } else { %>
          <Text><Secret>false</Secret><ReadOnly>false</ReadOnly><InitialValue><%: Model.Value %></InitialValue><Constraint>.+</Constraint></Text>
<% } %>
        </Input>
      </Requirement>
