using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Cmdlets
{
    /// <summary>
    /// Marks a parent feature instance parameter: a new instance records the parent under the
    /// named parameter as its id, which the cmdlet also takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ParentInstanceIdAttribute : Attribute
    {
        public ParentInstanceIdAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
}
