/*
 * Enumerates extension types and finds a user-control type by name.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    internal interface IExtensionTypes : IEnumerable<Type>
    {
        Type FindUserControl(string typeName);
    }
}
