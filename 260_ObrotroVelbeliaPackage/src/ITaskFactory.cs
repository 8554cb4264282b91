using System.Linq;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// This interface is used by <see cref="WorkflowItemFactory" /> to
    /// enable the consumer of the API to provide new or overriden implementations
    /// of the <see cref="WorkflowItem" />s.
    /// </summary>
    public interface ITaskFactory
    {
        /// <summary>
        /// Creates the specified <see cref="WorkflowItem" /> or returns null
        /// if this instance cannot create it.
        /// </summary>
        /// <param name="xmlSignature">The signature of the XML element to create
        /// the <see cref="WorkflowItem" /> from.</param>
        /// <returns>The <see cref="WorkflowItem" /> or null.</returns>
        WorkflowItem CreateWorkflowItem(string xmlSignature);

        /// <summary>
        /// Gets the XmlSignatures that this <see cref="ITaskFactory"/> understands.
        /// </summary>
        /// <remarks>
        /// Identifies those signatures that the factory can create objects from.
        /// </remarks>
        System.Collections.ObjectModel.Collection<string> KnownSignatures { get; }
    }
}
