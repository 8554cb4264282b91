/*
 * Describes an attribute that names an environment variable. SaveAttribute writes the stored name
 * into the "name" parameter of the attribute's input at index 1.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Filters.Resources;
using Expr = Obrotro.GroupPolicy.Filters.Expr;

namespace Obrotro.GroupPolicy.Filters.AttributeTypes
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class EnvironmentVariableAttributeType : IAttribute
    {
        public EnvironmentVariableAttributeType(string attributeName)
        {
            AttributeName = attributeName;
        }

        public string AttributeType
        {
            get { return "EnvironmentVariableAttributeType"; }
        }

        public string AttributeName { get; private set; }

        public void SaveAttribute(ScriptingLib.IGPFAttribute attr)
        {
            // Each COM object fetched here, including the inputs collection itself, is added to
            // the disposer, which is disposed when the using block ends.
            using (Utilities.ComDisposer d = new Utilities.ComDisposer())
            {
                ScriptingLib.IGPFInput input = d.Add(d.Add(attr.Inputs)[1]);

                ScriptingLib.IGPFParameter name_param = d.Add(input.CreateParameter("name"));
                name_param.SetStringValue(AttributeName);
            }
        }
    }
}
