using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;


namespace Obrotro.Console.Common
{
    /// <summary>
    /// Abstract base class that models of all types are based on.  Uses an Extensions style PropertyBag of strongly typed, weakly named properties.
    /// </summary>
    public abstract class ModelBase : ObjectWithPropertyBag
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected ModelBase()
        {
        }
    }
}
