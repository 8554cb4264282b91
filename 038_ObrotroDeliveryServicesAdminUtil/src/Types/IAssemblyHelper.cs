using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Utils.Types
{
    /// <summary>
    /// Provides utility / helper methods related to assemblies
    /// </summary>
    public interface IAssemblyHelper
    {
        /// <summary>
        /// Gets all types from a given assembly that have a given attribute and predicate returns true for them
        /// </summary>
        /// <typeparam name="TA">Attribute to match</typeparam>
        /// <typeparam name="TO">Base type of the object</typeparam>
        /// <param name="assemblyPath">Full path of the assembly</param>
        /// <param name="predicate">Delegate to match</param>
        /// <returns>List of types who have the provided attribute</returns>
        IList<TO> GetAttributedObjectsFromAssembly<TA, TO>(string assemblyPath, Predicate<Type> predicate) where TA : Attribute where TO : class;
    }
}
