/*
 * Resolves a setting instance and, below it, the properties of its data object. ResolvePath emits
 * the instance as a PSObject and hands its data object to ResolveSettingItem. ResolveSettingItem
 * emits the item when the path is used up; otherwise it walks the object's public properties by
 * name, passing each value to Utilities.ResolveUnknownObject for the next level. Trace entry and
 * exit calls bracket both walks.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Diagnostics;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;


namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    static internal class SettingExtensions
    {
        #region SettingInstance

        public static void ResolvePath(this SettingInstance instance, string parentPath, string name, Queue<string> path, ModelVisitor visitor)
        {
            Tracer.Provider.Entry(Accessibility.Internal, "SettingExtensions", "ResolvePath");
            Tracer.Provider.Info("SettingExtensions::ResolvePath name = {0} path.Count = {1}", name, path.Count);

            if (path.Count == 0)
            {
                // The PSObject is passed as a delegate rather than built here.
                Utilities.Process(parentPath, name, visitor, instance, () => ConvertToPSObject(instance));

                if (!visitor.Recurse)
                {
                    Tracer.Provider.Exit(Accessibility.Internal, "SettingExtensions", "ResolvePath !vistor.Recusrse");
                    return;
                }

                path.Enqueue("*");
            }

            // Once "*" is queued, the queue holds one element, so ResolveSettingItem goes straight
            // to the property walk instead of emitting the data object again.
            SettingExtensions.ResolveSettingItem(instance.DataObject, instance.ConvertToPSObject(), parentPath, name, path, visitor);
            Tracer.Provider.Exit(Accessibility.Internal, "SettingExtensions", "ResolvePath");
        }

        #endregion

        #region IndividualSetting Resolver
        public static void ResolveSettingItem(object setting, object external, string parentPath, string name, Queue<string> path, ModelVisitor visitor)
        {
            Tracer.Provider.Entry(Accessibility.Internal, "SettingExtensions", "ResolveSettingItem");

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, name, visitor, external, external);

                // Recursion stops after emitting when the setting is null or of an ignored type.
                if (!visitor.Recurse || setting == null || setting.GetType().IsIgnoredType())
                {
                    Tracer.Provider.Exit(Accessibility.Internal, "SettingExtensions", "ResolveSettingItem !recurse or ignored");
                    return;
                }

                path.Enqueue("*");
            }

            var newParentPath = Path.Combine(parentPath, name);      
            
            // Properties of ignored types are left out, and the rest are keyed by property name
            // for path.Filter.
            IEnumerable<PropertyInfo> unknownProperties = path.Filter(
                    setting.GetType().GetProperties()
                    .Where(prop => !prop.PropertyType.IsIgnoredType())
                    .Select(prop => new KeyValuePair<string, PropertyInfo>(prop.Name, prop)));

            foreach (var property in unknownProperties)
            {
                object value = property.GetValue(setting, null);
                // Each value is resolved under its property name with the combined path as its
                // parent, and CreateNamedObject supplies its output form.
                Utilities.ResolveUnknownObject(value, value.CreateNamedObject(property.Name), newParentPath, property.Name, path, visitor);
            }

            Tracer.Provider.Exit(Accessibility.Internal, "SettingExtensions", "ResolveSettingItem");
        }
        #endregion

        #region Validity
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "path")]
        public static bool IsValidPath(this SettingDefinition definition, VersionToken supportedVersions, Queue<string> path)
        {
            // Returns true only when the definition's versions match; the path is not used.
            return supportedVersions.Match(definition.SupportedVersions);
        }
        #endregion
        
        #region SettingInstance

        public static PSObject ConvertToPSObject(this SettingInstance setting)
        {
            var obj = new PSObject();
            var type = setting.DataObject.GetType();

            foreach(var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because GetValue with no index arguments cannot read them.
                // Other values are read once, so the object is a snapshot of the data object.
                if(property.GetIndexParameters().Length != 0)
                    continue;

                obj.Properties.Add(new PSNoteProperty(property.Name, property.GetValue(setting.DataObject, null)));
            }

            return obj;
        }
        #endregion
    }
}
