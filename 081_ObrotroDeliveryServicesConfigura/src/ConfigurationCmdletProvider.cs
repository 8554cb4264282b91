/*
 * Exposes configuration as a PowerShell navigation and property provider. Most item and property
 * operations first resolve the drive through GetDriveWrapperFromPath, which picks the registered
 * drive with the longest root that prefixes the path. They then hand the work to
 * ConfigurationCmdletProviderHelper or to the item wrapper returned by the drive's GetObject, and
 * write what comes back to the pipeline. NewDrive validates the drive, looks up the feature
 * instance named by the mandatory DSName dynamic parameter, and opens its configuration through
 * ConfigurationFactory. CreateDrive then wraps that configuration in a ServiceDriveInfo, which is
 * what later lookups find. Path syntax is left entirely to the Helper class's static methods.
 */
using Helper = Obrotro.DeliveryServices.ConfigurationProvider.Model.Helpers;
using System;
using System.Management.Automation;
using System.Management.Automation.Provider;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationProvider.Model;
using HelpersConfig = Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider
{
    /// <summary>
    /// This CmdLet provider exposes the configuration of Delivery Services features to Powershell.
    /// A configurable feature instance is mounted as a drive whose items and properties map onto
    /// the feature's configuration.
    /// </summary>
    [CmdletProvider("DeliveryServices", ProviderCapabilities.None)]
    public class ConfigurationCmdletProvider : NavigationCmdletProvider, IPropertyCmdletProvider
    {
        #region MakePath, GetParentPath, GetChildName, IsItemContainer

        /// <summary>
        /// Joining, parent lookup and child-name extraction are delegated unchanged to the Helper
        /// methods of the same names, so path syntax is decided there.
        /// </summary>
        protected override string MakePath(string parent, string child)
        {
            return Helper.MakePath(parent, child);
        }

        protected override string GetParentPath(string path, string root)
        {
            return Helper.GetParentPath(path, root);
        }

        protected override string GetChildName(string path)
        {
            return Helper.GetChildName(path);
        }

        protected override bool IsItemContainer(string path)
        {
            // When no drive matches, GetDriveWrapperFromPath has already written an error record
            // and this method answers false.
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            if (driveWrapper != null)
            {
                Model.IItemWrapper itemWrapper = driveWrapper.GetObject(path);
                if (itemWrapper != null)
                {
                    // The container flag comes from the item wrapper the drive resolves for the
                    // full path; a path the drive cannot resolve falls through to false.
                    return itemWrapper.IsItemContainer;
                }
            }
            return false;
        }

        #endregion

        #region IPropertyCmdletProvider Members            

        #region Get-ItemProperty

        public void GetProperty(string path, System.Collections.ObjectModel.Collection<string> providerSpecificPickList)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);

            // prepare property list which shall be written to output
            IList<string> skippedProperties;
            // The helper builds one PSObject holding the properties picked from the item at the
            // path, and reports separately the names it could not supply.
            PSObject properties = Model.ConfigurationCmdletProviderHelper.GetProperties(driveWrapper, path, providerSpecificPickList, out skippedProperties);

            // warn user about skipped properties
            foreach (string skippedProperty in skippedProperties)
            {
                // Each skipped entry is written as a warning, so the property object that follows
                // is still written for the properties that were found.
                WriteWarning(skippedProperty);
            }

            // If any results were found, write them to the output.
            WritePropertyObject(properties, path);
        }

        public object GetPropertyDynamicParameters(string path, System.Collections.ObjectModel.Collection<string> providerSpecificPickList)
        {
            // Returning null gives Get-ItemProperty no extra parameters; the Set and Clear
            // variants below do the same.
            return null;
        }
        #endregion Get-ItemProperty

        #region Set-ItemProperty

        public void SetProperty(string path, PSObject propertyValue)
        {            
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // The whole PSObject is handed over, so every property it carries is applied by the
            // helper against the item at the path.
            Model.ConfigurationCmdletProviderHelper.SetProperties(driveWrapper, path, propertyValue);
        }

        public object SetPropertyDynamicParameters(string path, PSObject propertyValue)
        {
            return null;
        }
        #endregion Set-ItemProperty

        #region Clear-ItemProperty

        public void ClearProperty(string path, Collection<string> propertyToClear)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // The names to clear are passed as given; resolving them against the item is left to
            // the helper.
            Model.ConfigurationCmdletProviderHelper.ClearProperties(driveWrapper, path, propertyToClear);
        }

        public object ClearPropertyDynamicParameters(string path, Collection<string> propertyToClear)
        {
            return null;
        }

        #endregion Clear-ItemProperty

        #endregion

        #region INavigationCmdletProvider Members

        #region Get-ChildItem

        protected override void GetChildItems(string path, bool recurse)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // Each PSWriteableObject carries the object, its provider path and its container flag,
            // which are written as one pipeline item per entry in list order.
            IList<Model.PSWriteableObject> childItemsFound = Model.ConfigurationCmdletProviderHelper.GetChildItems(driveWrapper, path);
            foreach (Model.PSWriteableObject pso in childItemsFound)
            {
                this.WriteItemObject(pso.Object, pso.Path, pso.IsContainer);
            }                
        }

        protected override void GetChildNames(string path, ReturnContainers returnContainers)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // Names come from GetChildItemNames but are written in the same object, path and
            // container shape as full child items.
            IList<Model.PSWriteableObject> childItemsFound = Model.ConfigurationCmdletProviderHelper.GetChildItemNames(driveWrapper, path);
            foreach (Model.PSWriteableObject pso in childItemsFound)
            {
                this.WriteItemObject(pso.Object, pso.Path, pso.IsContainer);
            }                        
        }

        protected override bool HasChildItems(string path)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // Whether children exist is decided by the item wrapper for the path, not by listing
            // them.
            Model.IItemWrapper item = driveWrapper.GetObject(path);
            return item.HasChildItems();           
        }

        #endregion Get-ChildItem

        #region New-Item

        protected override void NewItem(string path, string itemTypeName, object newItemValue)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // The item is only added when a drive owns the path; otherwise only the error from the
            // drive lookup is reported.
            if (driveWrapper != null)
            {
                Model.ConfigurationCmdletProviderHelper.AddChildItem(driveWrapper, path, newItemValue);
            }
        }
        #endregion New-Item

        #region Remove-Item

        protected override void RemoveItem(string path, bool recurse)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);

            // Failures become non-terminating error records whose id is the exception's full type
            // name and whose target is the path. NotImplementedException maps to
            // ErrorCategory.NotImplemented; anything else maps to InvalidOperation.
            try
            {
                Model.ConfigurationCmdletProviderHelper.RemoveItem(driveWrapper, path, recurse);
            }
            catch (NotImplementedException ex)
            {
                // write specific error
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotImplemented, path));
            }
            catch (Exception ex)
            {
                // write generic error
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.InvalidOperation, path));
            }
        }

        protected override void ClearItem(string path)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            // Clearing the item at the path is delegated entirely to the helper.
            Model.ConfigurationCmdletProviderHelper.ClearItem(driveWrapper, path);
        }

        #endregion Remove-Item

        #region Get-Item

        protected override void GetItem(string path)
        {
            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            Model.IItemWrapper result = driveWrapper.GetObject(path);

            // The object from GetItem is written under the requested path rather than a path
            // rebuilt from the item.
            WriteItemObject(result.GetItem(), path, result.IsItemContainer);
        }

        #endregion Get-Item

        #region Test-Path

        protected override bool ItemExists(string path)
        {
            // Test-Path answers false for a path outside every drive, for a lookup returning null,
            // and for any exception thrown while resolving.
            try
            {
                IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
                if (driveWrapper == null)
                {
                    return false;
                }

                // pass object request on to the drive
                Model.IItemWrapper result = driveWrapper.GetObject(path);
                return (result != null); // found result
            }
            catch (Exception)
            {
                //Cannot find object or invalid request
                return false;
            }
        }

        #endregion Test-Path

        #region Set-Item

        protected override void SetItem(string path, object value)
        {
            // A null value is rejected before any drive lookup, so no error record from the lookup
            // is written in that case.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }                        

            IDriveWrapper driveWrapper = GetDriveWrapperFromPath(path);
            Model.ConfigurationCmdletProviderHelper.SetItem(driveWrapper, path, value);
        }

        #endregion Set-Item

        #endregion

        #region DriveCmdletProvider members

        #region IsValidPath

        protected override bool IsValidPath(string path)
        {
            // Every path is accepted here, so path checking rests on the drive lookup and on the
            // drive's GetObject.
            return true;
        }

        #endregion IsValidPath

        #region New-PSDrive

        /// <summary>
        /// Process a new-psdrive command
        /// </summary>
        /// <param name="drive">The drive to be mapped to the configuration of a Delivery Services
        /// feature instance.</param>
        /// <returns>A Drive Info object with the new Drive definition, or null if there was an
        /// error generatng the new Drive.</returns>
        protected override PSDriveInfo NewDrive(PSDriveInfo drive)
        {
            #region Input Validation

            if (drive == null)
            {
                // Returning null after the error record tells PowerShell that no drive was
                // created.
                WriteError(new ErrorRecord(new ArgumentNullException("drive"),
                                           "NullDrive",
                                           ErrorCategory.InvalidArgument,
                                           null));

                return null;
            }

            // This check should never fail for admin-created drives.  It may fail
            // for drives created through the public interface if the driveinfo
            // is not derived from ServiceDriveInfo.
            if (drive is ServiceDriveInfo)
            {
                // A ServiceDriveInfo already carries its configuration, so it is returned as is
                // and skips root, name and DSName validation.
                return drive;
            }            

            if (!Helper.IsValidRoot(drive.Root))
            {
                // The root must pass Helper.IsValidRoot before the name is compared with it.
                WriteError(new ErrorRecord(new ArgumentOutOfRangeException("drive.Root"),
                                           "InvalidRoot",
                                           ErrorCategory.InvalidArgument,
                                           null));

                return null;
            }


            // Name and root are checked together; a failure is reported under the id
            // NameAndRootDiffer.
            if (!Helper.IsValidDriveNameAndRoot(drive.Name, drive.Root))
            {
                WriteError(new ErrorRecord(new ArgumentOutOfRangeException("drive.Root"),
                                           "NameAndRootDiffer",
                                           ErrorCategory.InvalidArgument,
                                           null));

                return null;
            }

            // extract dynamic paramter values
            RuntimeDefinedParameterDictionary dynParm = DynamicParameters as RuntimeDefinedParameterDictionary;
            // The DSName value is read back from the dictionary built by NewDriveDynamicParameters
            // using the same constant key; without that dictionary the name stays null.
            string dsName = dynParm == null ? null : dynParm[NewDriveDynamicParameterName].Value.ToString();

            // A missing or empty name is reported as EmptyDSName before any feature lookup is
            // made.
            if (String.IsNullOrEmpty(dsName))
            {
                WriteError(new ErrorRecord(new ArgumentException(NewDriveDynamicParameterName),
                                           "EmptyDSName",
                                           ErrorCategory.InvalidArgument,
                                           null));

                return null;
            }

            #endregion

            // validate that the name matches an exisiting configurable feature instance
            Framework.Interfaces.IFrameworkController frameworkController = Framework.Install.DSRegistry.GetRegistry().FrameworkController;            
            // The name is matched against the framework controller's feature instances; null means
            // no configurable instance has that name.
            Framework.Feature.Interfaces.IFeatureInstance instance = Helper.GetNamedConfigurableFeature(dsName, frameworkController.FeatureInstances);
            if (instance != null)
            {
                // Attempt to obtain the configuration from the location given by
                // either the WebConfigurationmanager or APplicationConfigurationManager,
                // depending on the feature type.                
                HelpersConfig.IConfiguration config = Helpers.ConfigurationFactory.OpenConfiguration(instance);

                // create new drive here
                string description = drive.Description;
                if (String.IsNullOrEmpty(description))
                {
                    // A drive created without a description takes ProviderDescription.
                    description = ProviderDescription;
                }

                // The opened configuration is passed along so that the resulting ServiceDriveInfo
                // serves every later operation on this drive.
                return CreateDrive(drive.Name, drive.Root, description, config);
            }
            else
            {
                // Drive root exists but is not connected to an existing service instance
                WriteError(new ErrorRecord(new ArgumentException(NewDriveDynamicParameterName),
                                           "NoSuchFeatureInstance",
                                           ErrorCategory.InvalidArgument,
                                           null));
                // The name was well formed but matched no instance, so the error is reported as
                // NoSuchFeatureInstance.
                return null;
            }
        }

        /// <summary>
        /// The dynamic parameters expected by the NewPSDrive method.
        /// Currently, this is just the DSName.
        /// </summary>
        protected override object NewDriveDynamicParameters()
        {            
            RuntimeDefinedParameterDictionary dynParamDict = new RuntimeDefinedParameterDictionary();
            // A single mandatory string parameter is declared, so PowerShell prompts for or
            // demands DSName on New-PSDrive for this provider.
            RuntimeDefinedParameter param = new RuntimeDefinedParameter(NewDriveDynamicParameterName,
                                                                        typeof(string),
                                                                        new Collection<Attribute>() {
                                                                            new ParameterAttribute() { Mandatory = true }
                                                                        }
                                                                       );

            dynParamDict.Add(param.Name, param);
            return dynParamDict;
        }

        /// <summary>
        /// Builds a plain PSDriveInfo with no credential for this provider and wraps it with the
        /// configuration. Any exception is traced, written as a DriveError record and turned into a
        /// null result.
        /// </summary>
        protected virtual PSDriveInfo CreateDrive(string name, string root,
                                                  string description,
                                                  HelpersConfig.IConfiguration configuration)
        {
            try
            {
                // create new drive info and return new service drive info object
                PSDriveInfo drive = new PSDriveInfo(name, ProviderInfo, root, description, null);
                return new ServiceDriveInfo(drive, configuration);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to create Drive for " + name);
                Trace.WriteLine(ex.ToString());
                WriteError(new ErrorRecord(
                    ex, "DriveError", ErrorCategory.InvalidResult, name));
            }

            return null;
        }

        #endregion New-PSDrive

        #endregion

        #region Private Methods

        #region GetDriveWrapperFromPath

        /// <summary>
        /// Returns the drive whose root begins the path, compared without case. When one root
        /// is a prefix of another, the drive with the longer root wins.
        /// </summary>
        private IDriveWrapper GetDriveWrapperFromPath(string path)
        {
            // go through all drives, find the one that the path begins with and
            // return that drive, otherwise null.
            IDriveWrapper bestDrive = null;
            // Starting at -1 lets even an empty root match. Example: for roots "c:" and "c:\a" and
            // path "c:\a\b", both prefix the path, and "c:\a" wins because 4 is greater than 2.
            int bestLength = -1;
            foreach (PSDriveInfo psDriveInfo in ProviderInfo.Drives)
            {
                // Roots are compared without case, and only drives that implement IDriveWrapper
                // are considered.
                if (path.StartsWith(psDriveInfo.Root,
                                    StringComparison.OrdinalIgnoreCase) &&
                    psDriveInfo is IDriveWrapper &&
                    psDriveInfo.Root.Length > bestLength)
                {
                    bestDrive = (IDriveWrapper) psDriveInfo;
                    bestLength = psDriveInfo.Root.Length;
                }
            }
            if (bestDrive != null)
            {
                return bestDrive;
            }

            string error = string.Format("Cannot extract drive from path '{0}'", path);
            Trace.WriteLine(error);
            // With no matching drive the message is traced, an InvalidData error record is written
            // and null is returned.
            WriteError(new ErrorRecord(null, "DriveError", ErrorCategory.InvalidData, path));

            return null;
        }       

        #endregion GetDriveWrapperFromPath        

        #endregion Private Methods        

        #region Private members

        /// <summary>
        /// Used as the drive description when New-PSDrive supplies none.
        /// </summary>
        private const string ProviderDescription = "Obrotro Delivery Services Configuration Provider";
        /// <summary>
        /// Shared key that links the parameter declared in NewDriveDynamicParameters to the value
        /// read in NewDrive.
        /// </summary>
        private const string NewDriveDynamicParameterName = "DSName";

        #endregion
    }

   
}
