using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using static Obrotro.DeliveryServices.Framework.Install.CodeLibraryUtilities;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// Feature class. Represents a feature type. Stores metadata about a feature type.
    /// </summary>
    [Serializable]
    public class FeatureClass
    {
        #region constructors
        /// <summary>
        /// Creates a new instance of the FeatureClass class
        /// </summary>
        public FeatureClass()
        {
        }

        #endregion constructors



        #region interface properties

        /// <summary>
        /// Gets or sets framework controller
        /// </summary>
        [XmlIgnore]
        public IFrameworkController FrameworkController { get; set; }

        /// <summary>
        /// Gets or sets the GUID identifier for the feature class.
        /// Cannot be empty GUID.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.TypeElement, IsNullable = false)]
        public Guid Type
        {
            get
            {
                return this.classType;
            }

            set
            {
                // Guid.Empty is the field's default and marks a type that has not been set, so it
                // is refused here. XmlSerializer calls this setter only when the type element is
                // present, so a manifest without that element still leaves the value as
                // Guid.Empty.
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.classType = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the feature class
        /// Cannot be empty or null
        /// </summary>
        [XmlElement(ElementName = FeatureClass.NameElement, IsNullable = false)]
        public string Name
        {
            get
            {
                return this.className;
            }

            set
            {
                // Null and empty strings both raise ArgumentNullException, with no parameter name.
                // A manifest with an empty name element therefore fails during deserialization.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }

                this.className = value;
            }
        }

        /// <summary>
        /// Gets or sets the version of the feature.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.VersionElement, IsNullable = true)]
        [Localizable(false)]
        public string Version
        {
            get
            {
                // A null or empty stored version reads back as "1.0.0". Because XmlSerializer
                // serializes through this getter, saving an unset version writes "1.0.0" into the
                // manifest.
                if (!String.IsNullOrEmpty(this.classVersion))
                {
                    return this.classVersion;
                }

                // default version
                return "1.0.0";
            }
            set
            {
                this.classVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets the previous version of the feature.
        /// </summary>
        [XmlIgnore]
        public string PreviousVersion { get; set; }
      
        /// <summary>
        /// File name of the archive containing all feature's files.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.PackageFileName, IsNullable = false)]
        public string PackageFilename { get; set; }

        /// <summary>
        /// Gets or sets the type of the feature's parent.
        /// i.e. the kind of feature this is attached to.
        /// Can be empty Guid - which means that the feature has no parent (e.g. top level configuration features).
        /// </summary>
        [XmlElement(ElementName = FeatureClass.ParentTypeElement, IsNullable = false)]
        public Guid ParentType { get; set; }

        /// <summary>
        /// Gets or sets the multiplicity associated with this feature.
        /// i.e how many instances of this feature are allowed on one (parent) entity.
        /// Default is 1.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.MultiplicityElement, IsNullable = false)]
        public int Multiplicity
        {
            get
            {
                return this.multiplicity;
            }

            set
            {
                // No range check is done here, so zero or negative counts are stored as given. The
                // field starts at 1 when the element is absent.
                this.multiplicity = value;
            }
        }

        /// <summary>
        /// Gets or sets the path to the file containing localisation strings for this feature.
        /// Cannot be empty or null.
        /// N.B. At a minimum this file should contain the name (TitleKey) and Description (DescriptionKey) texts.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.LocalisationPathElement, IsNullable = false)]
        public string LocalisationPath
        {
            get
            {
                return this.localisationPath;
            }

            set
            {
                // Null and empty are both rejected with ArgumentNullException, so this value is
                // never cleared once set.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }

                this.localisationPath = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the localisation string 'Key' which should be used to locate the name/title of the feature.
        /// Cannot be empty or null.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.TitleKeyElement, IsNullable = false)]
        public string TitleKey
        {
            get
            {
                return this.titleKey;
            }

            set
            {
                // Null and empty are both rejected, the same as for LocalisationPath.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }

                this.titleKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the localisation string 'Key' which should be used to locate the 
        /// description/details of the feature 
        /// Cannot be empty or null.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.DescriptionKeyElement, IsNullable = false)]
        public string DescriptionKey
        {
            get
            {
                return this.descriptionKey;
            }

            set
            {
                // Null and empty are both rejected, the same as for TitleKey.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }

                this.descriptionKey = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the deployment directory of this feature.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.ExpandedFeatureElement, IsNullable = false)]
        public string DirectoryPath { get; set; }

        /// <summary>
        /// Gets or sets the full path of the instance factory assembly.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.InstanceFactoryAssemblyElement, IsNullable = false)]
        public string InstanceFactoryAssemblyPath { get; set; }

        /// <summary>
        /// Gets or sets the fully qualified type name of the assembly type which will be used to 
        /// create new instances of this feature.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.InstanceFactoryTypeElement, IsNullable = false)]
        public string InstanceFactoryType
        {
            get
            {
                return this.instanceFactoryType;
            }

            set
            {
                // Null and empty are both rejected. When the element is missing the field keeps
                // its string.Empty default, which InstanceFactory then receives as Typename.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }

                this.instanceFactoryType = value;
            }
        }

        /// <summary>
        /// Gets a list of classes which this feature depends on.
        /// </summary>
        [XmlArray(ElementName = FeatureClass.DependenciesElement, IsNullable = true)]
        [XmlArrayItem(ElementName = FeatureClass.DependencyElement)]
        public List<FeatureDependency> ClassDependencies { get; set; }


        /// <summary>
        /// Get a list of libraries to be registered and made available to dependant features
        /// </summary>
        [XmlElement(ElementName = FeatureClass.RegisterLibrariesElement, IsNullable = false)]
        public Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO RegisterLibraries { get; set; }

        /// <summary>
        /// Get a list of libraries to which require on "useutil" during installation, such as 
        /// paths to data files containing database schema or migration scripts.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.InstallLibrariesElement, IsNullable = false)]
        public Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO InstallUtilLibraries { get; set; }

        /// <summary>
        /// Get a list of libraries to be deployed to the GAC and made available to other features on the machine/web-site
        /// </summary>
        [XmlElement(ElementName = FeatureClass.GacLibrariesElement, IsNullable = false)]
        public Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO GacLibraries { get; set; }

        /// <summary>
        /// Get a list of template files to be deployed with the feature to the appropriate interfaces and deployed 
        /// to the client.
        /// </summary>
        [XmlElement(ElementName = FeatureClass.TemplateFilesElement, IsNullable = false)]
        public Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO TemplateFiles { get; set; }

        /// <summary>
        /// Get a list of Active Directory security groups that are related to this feature
        /// </summary>
        [XmlArray(ElementName = FeatureClass.ActiveDirectoryGroupsElement, IsNullable = true)]
        [XmlArrayItem(ElementName = FeatureClass.ActiveDirectoryGroupElement, IsNullable = true)]
        public List<GroupDTO> ActiveDirectoryGroups { get; set; }

        /// <summary>
        /// List of XSLT configuration file transformation definitions defined by the feature
        /// </summary>
        [XmlArrayItem(ElementName = FeatureClass.TransformationDefinitionElement, IsNullable = true)]
        [XmlArray(ElementName = FeatureClass.TransformationDefinitionsElement, IsNullable = true)]
        public List<TransformationDefinitionDTO> TransformationDefinitions { get; set; }

        /// <summary>
        /// Gets or sets the name of the PowerShell Snap-in for the associated feature
        /// </summary>
        [XmlElement(ElementName = FeatureClass.PowershellSnapinName, IsNullable = false)]
        public string PowerShellSnapin { get; set; }

        /// <summary>
        /// Gets or sets the name of the PowerShell Add-In for the associated feature
        /// </summary>
        [XmlElement(ElementName = FeatureClass.PowershellAddCmdletName, IsNullable = false)]
        public string PowerShellAddCmdlet { get; set; }

        /// <summary>
        /// Gets or sets an array of properties which can (or must) be defined within a feature instance.
        /// </summary>
        [XmlArray(ElementName = FeatureClass.PropertiesElement, IsNullable = true)]
        [XmlArrayItem(ElementName = FeatureClass.PropertyElement, IsNullable = true)]
        public List<Property> Properties { get; set; }
        
        #endregion interface properties

        #region meta properties
        /// <summary>
        /// Gets the full path of the instance factory type
        /// </summary>
        [XmlIgnore]
        private string FullInstanceFactoryAssemblyPath
        {
            get
            {
                // A relative assembly path is resolved against the deployment directory. For
                // example, "C:\Features\Mail" with "bin\Mail.dll" gives
                // "C:\Features\Mail\bin\Mail.dll". Path.Combine returns a rooted second path
                // unchanged, and it throws ArgumentNullException if DirectoryPath is null.
                if (!String.IsNullOrEmpty(this.InstanceFactoryAssemblyPath))
                {
                    return Path.Combine(this.DirectoryPath, this.InstanceFactoryAssemblyPath);
                }

                // A null or empty path is passed through as it stands, without combining.
                return this.InstanceFactoryAssemblyPath;
            }
        }

        /// <summary>
        /// Gets the instance factory for this feature
        /// </summary>
        [XmlIgnore]
        public InstanceFactory InstanceFactory
        {
            get
            {
                // A new InstanceFactory is built on every read, from the current DirectoryPath,
                // InstanceFactoryAssemblyPath and InstanceFactoryType. Changes to those properties
                // therefore show up on the next read, and no factory state carries over between
                // reads.
                return new InstanceFactory
                    {
                        AssemblyPath = this.FullInstanceFactoryAssemblyPath, 
                        Typename = this.InstanceFactoryType
                    };
            }
        }
        #endregion meta properties

        #region feature instance creation methods 
        /// <summary>
        /// Create a new instance of a type of feature whose definition is specified by this class.
        /// </summary>
        /// <param name="parent">A feature instances of parent type if required or null if not.</param>
        /// <param name="data">Property data concerning the configuration of the added feature</param>
        /// <param name="id">instance identifier, or Guid.Empty if the instance is to be created in a pending or transient state</param>
        /// <returns>A new instance (derived type of IFeatureInstance) of (to) the specified feature.</returns>
        public virtual IFeatureInstance CreateInstance(IFeatureInstance parent, InstanceProperties data, Guid id)
        {
            // Trace output brackets the whole creation so that a failure can be placed before or
            // after the factory call.
            Trace.WriteLine("FeatureClass::CreateInstance called");
            // This check runs before any parent validation, so a missing factory is reported ahead
            // of parent errors.
            if (InstanceFactory == null)
            {
                throw new FeatureInstanceFactoryNotFoundException();
            }

            // Check parent object consistency (parent must be of the right type or null)
            if (ParentType == Guid.Empty)
            {
                // A type with no parent type may only be created at the top level. Passing any
                // parent is an error, even one of a matching type.
                if (parent != null)
                {
                    throw new ParentMustBeEmptyException();
                }
            }
            else
            {
                // When a parent type is declared, a parent is required. This check must come
                // before the ClassType comparison, which would otherwise dereference null.
                if (parent == null)
                {
                    throw new ParentMustNotBeEmptyException();
                }

                // Only an exact match of the parent's ClassType is accepted. No lookup of derived
                // or related types is done here.
                if (parent.ClassType != ParentType)
                {
                    throw new ParentIsWrongTypeException();
                }
            }

            // create the new instance
            IFeatureInstance instance = this.InstanceFactory.CreateNewInstance(this, parent, data, id);
            // A null result from the factory becomes an exception that carries the assembly and
            // type names used. This differs from ConstructInstance, which returns null to its
            // caller.
            if (instance == null)
            {
                // failed to create instance.
                throw new FeatureInstanceCreationException
                          {
                              Assembly = this.InstanceFactory.AssemblyPath, 
                              Type = this.InstanceFactory.Typename
                          };
            }

            // The logged name is the runtime type the factory produced, which can differ from
            // InstanceFactoryType when the factory builds a derived type.
            Trace.WriteLine("FeatureClass::CreateInstance created class type " + instance.GetType().AssemblyQualifiedName);

            // assign the framework controller for colaboration related purposes
            instance.FrameworkController = FrameworkController;
            // The controller is assigned only after the factory returns, so it is not available
            // inside the instance's construction.
            Trace.WriteLine("FeatureClass::CreateInstance complete");
            return instance;
        }

        /// <summary>
        /// Construct a feature instance as per the XML metadata provided supplying optional additional
        /// dependencies not already defined in this feature classes dependencies list
        /// </summary>
        /// <param name="id">Identifier of new instance to construct</param>
        /// <param name="parent">identifier of parent instance if any</param>
        /// <param name="data">Property data for instance</param>
        /// <param name="isDeployed">Whether the instance is already deployed or not</param>
        /// <param name="additionalDependencies">Provides an optional list of additinoal dependencies to be provided in the instance</param>
        /// <returns>A new feature instance, or NULL if no instance could be created</returns>
        public virtual IFeatureInstance ConstructInstance(Guid id, Guid parent,
            InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
        {
            // Unlike CreateInstance, this method does no parent checks. The parent arrives as a
            // Guid and is handed to the factory without validation.
            if (InstanceFactory == null)
            {
                throw new FeatureInstanceFactoryNotFoundException();
            }

            // execute feature class factory constructor with parameters
            object[] args = { id, Type, parent, data, isDeployed, additionalDependencies };

            // The argument order id, Type, parent, data, isDeployed, additionalDependencies is
            // positional. It has to line up with the constructor parameters of the type named by
            // InstanceFactoryType, so reordering this array changes which constructor values land
            // where.
            IFeatureInstance instance = this.InstanceFactory.Create(args);

            // set the framework controller to the instance
            if (instance != null)
            {
                // The controller is set only on a non-null result. A null is returned to the
                // caller unchanged.
                instance.FrameworkController = FrameworkController;
            }

            // A null return means no instance could be built. Callers must handle that case,
            // because no exception is raised for it here.
            return instance;
        }
        #endregion

        #region install utilities
        /// <summary>
        /// Install the feature class from given directory.
        /// </summary>
        /// <param name="fromPath">Physical path home to files to install</param>
        public void Install(string fromPath)
        {
            // The path is checked before the proxy is opened, so an empty argument does no
            // installation work.
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            // All three steps share one proxy, which is disposed when the block exits, including
            // when a step throws. If a step throws, the steps after it are not run, and earlier
            // steps are left applied.
            using (var proxy = new MethodProxy("InstallFeature"))
            {
                // GAC libraries are added first, so assemblies they provide are already in place
                // when the later install and register steps load feature assemblies.
                List<string> gacLibraries = GetFileList(fromPath, GacLibraries);
                Trace.WriteLine("[FeatureClass.Install] Add libraries to GAC start");
                // The list is null when the manifest has no gacLibraries element, and it is passed
                // to the proxy in that form.
                proxy.Proxy.AddAssemblyGACReference(gacLibraries);
                Trace.WriteLine("[FeatureClass.Install] Add libraries to GAC done");

                // The list is null when the manifest has no installUtilLibraries element.
                List<string> installLibraries = GetFileList(fromPath, InstallUtilLibraries);
                Trace.WriteLine("[FeatureClass.Install] Install assemblies start");
                proxy.Proxy.InstallAssembly(installLibraries);
                Trace.WriteLine("[FeatureClass.Install] Install assemblies done");

                // Registration comes last, after the assemblies it may depend on have been placed
                // in the GAC and installed.
                List<string> registerLibraries = GetFileList(fromPath, RegisterLibraries);
                Trace.WriteLine("[FeatureClass.Install] Register libraries start");
                proxy.Proxy.RegisterAssembly(registerLibraries);
                Trace.WriteLine("[FeatureClass.Install] Register libraries done");
            }
        }

        /// <summary>
        /// Uninstall the feature class from a given directory
        /// </summary>
        /// <param name="fromPath">physical path home of feature to uninstall</param>
        public void Uninstall(string fromPath)
        {
            // The path is checked before the proxy is opened, so an empty argument does no
            // uninstall work.
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            // The steps share one proxy, which is disposed on exit. A failing step stops the steps
            // that follow it.
            using (var proxy = new MethodProxy("UninstallFeature"))
            {
                Trace.WriteLine("[FeatureClass.Uninstall] Uninstall assemblies step");
                // Install-util assemblies are uninstalled first, while their files and any GAC
                // dependencies are still present.
                List<string> installLibraries = GetFileList(fromPath, InstallUtilLibraries);
                proxy.Proxy.UninstallAssembly(installLibraries);

                Trace.WriteLine("[FeatureClass.Uninstall] Unregister libraries step");
                // Unregistering happens before GAC removal, so registered libraries can still
                // resolve assemblies held in the GAC.
                List<string> registerLibraries = GetFileList(fromPath, RegisterLibraries);
                proxy.Proxy.UnregisterAssembly(registerLibraries);

                Trace.WriteLine("[FeatureClass.Uninstall] Remove libraries from the GAC step");
                // GAC entries are removed last, which mirrors Install, where they are added first.
                List<string> gacLibraries = GetFileList(fromPath, GacLibraries);
                proxy.Proxy.DeleteAssemblyAndGACReference(gacLibraries);
            }
        }

        /// <summary>
        /// Find the assemblies which are currently loaded by the system related
        /// to this feature that can be uninstalled
        /// </summary>
        /// <param name="path">Physical feature path to file system home of feature</param>
        /// <returns>A list of assemblies which should be uninstalled before being removed</returns>
        public IList<string> FindLoadedInstallUtilAssemblies(string path)
        {
            // Empty and null paths are refused before any lookup.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // An empty list is returned when the feature declares no install-util libraries, so
            // callers never receive null from this method.
            List<string> investigatedAssemblies = new List<string>();

            if (InstallUtilLibraries != null)
            {
                // The folder fills the list passed in, instead of returning a new one.
                InstallUtilLibraries.FindLoadedAssemblies(path, investigatedAssemblies);
            }

            return investigatedAssemblies;
        }
        #endregion

        #region public members
        /// <summary>
        /// The name of the PackageFilename XML element of the feature manifest
        /// </summary>
        public const string PackageFileName = "packageFilename";

        /// <summary>
        /// The name of the PowerShellSnapin XML element of the feature manifest
        /// </summary>
        public const string PowershellSnapinName = "powerShellSnapin";

        /// <summary>
        /// The name of the PowerShellAddCmdlet XML element of the feature manifest
        /// </summary>
        public const string PowershellAddCmdletName = "powerShellAddCmdlet";

        /// <summary>
        /// The name of the Type XML element of the feature manifest
        /// </summary>
        public const string TypeElement = "type";

        /// <summary>
        /// The name of the Name XML element of the feature manifest
        /// </summary>
        public const string NameElement = "name";

        /// <summary>
        /// The name of the Version XML element of the feature manifest
        /// </summary>
        public const string VersionElement = "version";

        /// <summary>
        /// The name of the ParentType XML element of the feature manifest
        /// </summary>
        public const string ParentTypeElement = "parent";

        /// <summary>
        /// The name of the Multiplicity XML element of the feature manifest
        /// </summary>
        public const string MultiplicityElement = "multiplicity";

        /// <summary>
        /// The name of the LocalisationPath XML element of the feature manifest
        /// </summary>
        public const string LocalisationPathElement = "localisationPath";

        /// <summary>
        /// The name of the TitleKey XML element of the feature manifest
        /// </summary>
        public const string TitleKeyElement = "titleKey";

        /// <summary>
        /// The name of the DescriptionKey XML element of the feature manifest
        /// </summary>
        public const string DescriptionKeyElement = "descriptionKey";

        /// <summary>
        /// The name of the ExpandedFeature XML element of the feature manifest
        /// </summary>
        public const string ExpandedFeatureElement = "featurePath";

        /// <summary>
        /// The name of the InstanceFactoryAssembly XML element of the feature manifest
        /// </summary>
        public const string InstanceFactoryAssemblyElement = "instanceFactoryAssemblyPath";

        /// <summary>
        /// The name of the InstanceFactoryType XML element of the feature manifest
        /// </summary>
        public const string InstanceFactoryTypeElement = "instanceFactoryType";

        /// <summary>
        /// The name of the Dependencies XML element of the feature manifest
        /// </summary>
        public const string DependenciesElement = "dependencies";

        /// <summary>
        /// The name of the Dependency XML element of the feature manifest
        /// </summary>
        public const string DependencyElement = "dependency";

        /// <summary>
        /// The name of the RegisterLibraries XML element of the feature manifest
        /// </summary>
        public const string RegisterLibrariesElement = "registerLibraries";

        /// <summary>
        /// The name of the InstallLibraries XML element of the feature manifest
        /// </summary>
        public const string InstallLibrariesElement = "installUtilLibraries";

        /// <summary>
        /// The name of the GacLibraries XML element of the feature manifest
        /// </summary>
        public const string GacLibrariesElement = "gacLibraries";

        /// <summary>
        /// The name of the TemplateFiles XML element of the feature manifest
        /// </summary>
        public const string TemplateFilesElement = "template";

        /// <summary>
        /// The name of the ActiveDirectoryGroup XML element of the feature manifest
        /// </summary>
        public const string ActiveDirectoryGroupElement = "group";

        /// <summary>
        /// The name of the ActiveDirectoryGroups XML element of the feature manifest
        /// </summary>
        public const string ActiveDirectoryGroupsElement = "activeDirectoryGroups";

        /// <summary>
        /// The name of the TransformationDefinition XML element of the feature manifest
        /// </summary>
        public const string TransformationDefinitionElement = "transformationDefinition";

        /// <summary>
        /// The name of the TransformationDefinitions XML element of the feature manifest
        /// </summary>
        public const string TransformationDefinitionsElement = "transformationDefinitions";

        /// <summary>
        /// The name of the Properties XML element of the feature manifest
        /// </summary>
        public const string PropertiesElement = "properties";

        /// <summary>
        /// The name of the Property XML element of the feature manifest
        /// </summary>
        public const string PropertyElement = "property";
        #endregion  public members

        #region private members
        // private instance variables for public properties
        // constant default values...

        /// <summary>
        /// classType backing variable
        /// </summary>
        private Guid classType = Guid.Empty;

        /// <summary>
        ///  className backing variable
        /// </summary>
        private string className = string.Empty;

        /// <summary>
        /// classVersion backing variable
        /// </summary>
        private string classVersion = string.Empty;

        /// <summary>
        /// multiplicity backing variable
        /// </summary>
        private int multiplicity = 1;

        /// <summary>
        /// localisationPath backing variable
        /// </summary>
        private string localisationPath = string.Empty;

        /// <summary>
        /// titleKey backing variable
        /// </summary>
        private string titleKey = string.Empty;

        /// <summary>
        /// descriptionKey backing variable
        /// </summary>
        private string descriptionKey = string.Empty;

        /// <summary>
        /// instanceFactoryTypename backing variable
        /// </summary>
        private string instanceFactoryType = string.Empty;

        #endregion


        #region utility methods 
        /// <summary>
        /// Gets a list of file names for install util or gac housed libraries.
        /// </summary>
        /// <param name="fromPath">Home directory of feature classes meta data</param>
        /// <param name="folder">Path from the home directory of where files will be</param>
        /// <returns>A list of file names</returns>
        private List<String> GetFileList(string fromPath, FolderDTO folder)
        {
            // This repeats the callers' checks so the method keeps its own precondition when
            // called from elsewhere.
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            // A missing folder gives null, not an empty list. A present folder expands its entries
            // relative to fromPath.
            return folder == null ? null : folder.GetFullFileList(fromPath);
        } 
        #endregion 
    }
}
