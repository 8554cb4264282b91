/*
 * Converts framework feature-class metadata into plain transferable objects. FeatureClassInfo
 * copies a FeatureClass's name, type GUIDs, dependencies, factory type, package file name and
 * PowerShell install details. Each of the class's directory groups becomes a DirectoryGroup that
 * holds only the name and description, plus empty app-pool and account lists to be filled later.
 * FeatureClassesInfo is a named list of these objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class DirectoryGroup
    {
        private DirectoryGroup()
        {
        }

        /// <summary>
        /// Only Name and Description are copied from the group. AppPools and UserAccounts start
        /// empty.
        /// </summary>
        public DirectoryGroup(Framework.Install.Metadata.GroupDTO group)
        {
            Name = group.Name;
            Description = group.Description;
            AppPools = new List<AppPoolInfo>();
            UserAccounts = new List<AccountInfo>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public List<AppPoolInfo> AppPools { get; set; }

        public List<AccountInfo> UserAccounts { get; set; }
    }


    public class FeatureClassesInfo : List<FeatureClassInfo>
    {
        public FeatureClassesInfo()
        {
        }
    }

    public class FeatureClassInfo
    {
        /// <summary>
        /// Leaves every property unset, including a null DirectoryGroups list.
        /// </summary>
        public FeatureClassInfo()
        {
        }

        public FeatureClassInfo(FeatureClass featureClass)
        {
            Name = featureClass.Name;
            Type = featureClass.Type;
            ParentType = featureClass.ParentType;

            ClassDependencies = featureClass.ClassDependencies;
            InstanceFactoryType = featureClass.InstanceFactoryType;
            DirectoryGroups = new List<DirectoryGroup>();
            PackageFilename = featureClass.PackageFilename;
            // Enumerable.Select throws ArgumentNullException if ActiveDirectoryGroups is null, so
            // the source must supply a collection, even an empty one.
            DirectoryGroups.AddRange(featureClass.ActiveDirectoryGroups.Select(grp => new DirectoryGroup(grp)));

            InstallCmdlet = featureClass.PowerShellAddCmdlet;
            Snapin = featureClass.PowerShellSnapin;
        }


        public string PackageFilename { get; set; }

        public string InstanceFactoryType { get; set; }

        public List<FeatureDependency> ClassDependencies { get; set; }

        public string Name { get; set; }

        public Guid Type { get; set; }

        public Guid ParentType { get; set; }

        public List<DirectoryGroup> DirectoryGroups { get; set; }

        public string InstallCmdlet { get; set; }
        public string Snapin { get; set; }
    }
}
