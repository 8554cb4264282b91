using System.Collections.Generic;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// A Basic Package is an executable.
    /// While no expectations are made on how the executable is invoked, a basic
    /// package should have a property list. This property list allows for additional
    /// properties to be passed to the command line.
    /// A Command line can be generated like so:
    /// &lt;Package Id="UniqueId"&gt;
    ///    &lt;DisplayName&gt;Test Installer&lt;/DisplayName&gt;
    ///    &lt;Path&gt;test.exe&lt;/Path&gt;
    ///    &lt;Arguments&gt;
    ///         &lt;Property Name="test" /&gt;
    ///         &lt;Property Name="value" /&gt;
    ///         &lt;Property Name="count" OmitDefaultValue="true" /&gt;
    ///    &lt;Arguments&gt;
    /// &lt;/Package&gt;
    /// Suppose there are properties "value" and "count" with no user set values in the model.
    /// The resultant command line will be "test --test value --value " This is akin to
    /// "text --test value --value.
    /// Suppose there are properties "value0" and "count0" with user set values in the model.
    /// The resultant command line will be "test --test value --value value0 --count count0".
    /// 
    /// These types of packages can also have a user interface like dialog or progress bar invoked,
    /// again, this depends on the command line supplied.
    /// </summary>
    public interface IBasicPackage : IPackage
    {
        /// <summary>
        /// Gets a value indicating whether the package is hidden in the ARP.
        /// </summary>
        bool HideInARP { get; }

        /// <summary>
        /// Gets or sets the path to the installer.
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// Gets the input for this instance.
        /// </summary>
        string CommandLine { get; }

        /// <summary>
        /// Gets the value of a specfic property.
        /// </summary>
        string GetProperty(string propName);

        /// <summary>
        /// Sets the value for the specified property.
        /// </summary>
        /// <param name="propName">The name of the property to set.</param>
        /// <param name="propValue">The value to set.</param>
        void SetProperty(string propName, string propValue);

        /// <summary>
        /// A list of help hints for the properties.
        /// </summary>
        Dictionary<string, string> PropertyHelp { get; }

        /// <summary>
        /// Gets the type of this package.
        /// </summary>
        PackageType PType { get; }
    }
}
