/*
 * Exposes policy data and settings templates as a navigable PowerShell drive, so item cmdlets can
 * browse and edit them through paths. Most cmdlet overrides follow the same pattern. They build a
 * ModelVisitor, assign a handler for each model type the operation supports, and pass it to
 * ResolvePath, which hands the path to the DriveInfo that owns it. Write operations set
 * FinishedAction to Save, so edits are committed per scope once the walk ends. Objects with nested
 * lists or dictionaries can supply creation logic, dynamic parameters and help through methods
 * found by reflection on the owning object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Provider;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.PowerShellProvider.Copy;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Diagnostics;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Strings = Obrotro.GroupPolicy.PowerShellProvider.Resources.Strings;

#pragma warning disable 1591
namespace Obrotro.GroupPolicy.PowerShellProvider
{
    /// <summary>
    /// The declared capabilities let the shell pass Include, Exclude and Filter through to the
    /// provider and enable -WhatIf and -Confirm. CreateVisitor forwards Include and Exclude to
    /// every visitor it builds.
    /// </summary>
    [CmdletProvider("ObrotroGroupPolicy", ProviderCapabilities.Include | ProviderCapabilities.Exclude | ProviderCapabilities.Filter | ProviderCapabilities.ShouldProcess)]
    public class Provider : NavigationCmdletProvider, IPropertyCmdletProvider, ICmdletProviderSupportsHelp
    {
        /// <summary>
        /// A path is a leaf, not a container, when it has a drive prefix ending in a colon and a
        /// separator, then two segments, then a Filters segment followed by at least two more
        /// segments. For example, "G:\Dom\Set\Filters\Type\Name" matches, while
        /// "G:\Dom\Set\Filters\Type" does not.
        /// </summary>
        private static readonly Regex s_filterRegex = new Regex(@"^.*:[/\\].*?[/\\].*?[/\\]Filters[/\\].*?[/\\].+$", RegexOptions.Compiled);

        /// <summary>
        /// Lists only the names of direct children. It does this by resolving the wildcard path
        /// "path\*" and writing the last segment of each match, with the full match path as the
        /// item path.
        /// </summary>
        protected override void GetChildNames(string path, ReturnContainers returnContainers)
        {
            Tracer.Provider.Entry(Accessibility.Private, "Provider", "GetChildNames");

            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ExternalObject);
            visitor.ReadOnly = true;
            // Hidden items are included only when the caller passed -Force.
            visitor.IncludeHidden = Force;
            visitor.DefaultHandler = (item, itemPath) =>
            {
                WriteItemObject(Path.GetFileName(itemPath), itemPath, IsContainer(itemPath));
                return true;
            };

            ResolvePath(MakePath(path, "*"), visitor);

            Tracer.Provider.Exit(Accessibility.Private, "Provider", "GetChildNames");
        }

        /// <summary>
        /// Builds the drives the provider mounts at load time: those returned by GpoDescriptors,
        /// plus one drive named Templates rooted at a backslash.
        /// </summary>
        protected override Collection<PSDriveInfo> InitializeDefaultDrives()
        {
            Tracer.Provider.Entry(Accessibility.Private, "Provider", "InitializeDefaultDrives");

            // Setting this session variable to the boolean true skips drive creation and returns
            // an empty collection. A non-boolean value, such as the string "true", does not count
            // and drives are still created.
            PSVariable skipInitialization = SessionState.PSVariable.Get("ObrotroSkipDriveInitialization");
            if (skipInitialization != null && skipInitialization.Value is bool && (bool)skipInitialization.Value)
            {
                Tracer.Provider.Exit(Accessibility.Private, "Provider", "InitializeDefaultDrives skipInit");
                return new Collection<PSDriveInfo>();
            }
            var rtn = new Collection<PSDriveInfo>(GpoDescriptors.InitializeDefaultDrives(ProviderInfo).ToList());
            var psdriveTemplates = new PSDriveInfo("Templates", ProviderInfo, @"\", string.Empty, null);
            // The Templates drive uses the same construction as NewDrive with the -Templates
            // switch, so both routes yield equivalent drives.
            rtn.Add(new DriveInfo(psdriveTemplates, VersionTokenDecoder.CreateFromString("P=*"), new IScope[] { TemplateManager.LoadTemplates() }));

            Tracer.Provider.Exit(Accessibility.Private, "Provider", "InitializeDefaultDrives");
            return rtn;
        }

        /// <summary>
        /// Reports existence by looking the path up with GetMatchingObject. A path that resolves to
        /// no object, or whose lookup throws a file-not-found or directory-not-found exception,
        /// counts as absent rather than as an error.
        /// </summary>
        protected override bool ItemExists(string path)
        {
            try
            {
                object match = GetMatchingObject(path);

                return match != null;
            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }

            return false;
        }

        /// <summary>
        /// Answers whether any child exists without listing them all. It resolves "path\*" with a
        /// handler that records a match and then throws UserBreakException instead of returning.
        /// This method catches only the not-found exceptions, so it does not handle that break
        /// itself.
        /// </summary>
        protected override bool HasChildItems(string path)
        {
            Tracer.Provider.Entry(Accessibility.Private, "Provider", "HasChildItems");

            bool match = false;
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ExternalObject);
            visitor.ReadOnly = true;
            visitor.DefaultHandler = (item, itemPath) =>
            {
                match = true;
                Tracer.Provider.Info("Provider::HasChildItems DefaultHandler UserBreakException");
                throw new UserBreakException();
            };

            // A missing drive or parent path means no children, so both not-found exceptions reset
            // the result to false instead of reaching the caller.
            try
            {
                ResolvePath(MakePath(path, "*"), visitor);
            }
            catch (FileNotFoundException)
            {
                match = false;
            }
            catch (DirectoryNotFoundException)
            {
                match = false;
            }

            Tracer.Provider.Info("Provider::HasChildItems match = {0}", match);
            Tracer.Provider.Exit(Accessibility.Private, "Provider", "HasChildItems");

            return match;
        }

        /// <summary>
        /// A path with any wildcard character is rejected before the drive checks it, so a name
        /// like "Set*" is never a valid literal path here.
        /// </summary>
        protected override bool IsValidPath(string path)
        {
            return
                !WildcardPattern.ContainsWildcardCharacters(path)
                && GetDrive(path).IsValidPath(path);
        }

        protected override bool IsItemContainer(string path)
        {
            return IsContainer(path);
        }

        /// <summary>
        /// Container status depends only on the shape of the path, tested by s_filterRegex, and not
        /// on the object it names. A path can therefore be classed as a container even when nothing
        /// exists there.
        /// </summary>
        internal static bool IsContainer(string path)
        {
            return !s_filterRegex.IsMatch(path);
        }

        /// <summary>
        /// Walks children using an explicit stack rather than recursion. Each resolve of "x\*"
        /// writes the direct children of x. With recurse set, it also pushes "child\*" for every
        /// child written, including leaves.
        /// </summary>
        protected override void GetChildItems(string path, bool recurse)
        {
            Tracer.Provider.Entry(Accessibility.Private, "Provider", "GetChildItems");
            Tracer.Provider.Info("Provider::GetChildItems path = {0}, recurse = {1}", path, recurse);

            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ExternalObject);
            visitor.IncludeHidden = Force;

            // The stack is seeded with the pattern for direct children. Because it is last-in
            // first-out, the children of the sibling found last are expanded first.
            var collectedPaths = new Stack<string>();
            collectedPaths.Push(MakePath(path, "*"));
            visitor.DefaultHandler = (item, itemPath) =>
            {
                WriteItemObject(item, itemPath, IsContainer(itemPath));
                if (recurse)
                {
                    collectedPaths.Push(MakePath(itemPath, "*"));
                }
                Tracer.Provider.Info("Provider::GetChildItems DefaultHandler");
                return true;
            };

            // Checking Stopping before each pop lets Ctrl+C or a stopped pipeline end a deep
            // recursive listing between levels.
            while (!Stopping && collectedPaths.Count > 0)
            {
                ResolvePath(collectedPaths.Pop(), visitor);
            }

            Tracer.Provider.Exit(Accessibility.Private, "Provider", "GetChildItems");
        }

        /// <summary>
        /// Writes the object, or objects if the path contains wildcards, that the path resolves to,
        /// each flagged as a container according to IsContainer.
        /// </summary>
        protected override void GetItem(string path)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ExternalObject);
            visitor.ReadOnly = true;
            visitor.IncludeHidden = Force;
            visitor.DefaultHandler = (item, itemPath) =>
            {
                WriteItemObject(item, itemPath, IsContainer(itemPath));
                return true;
            };

            ResolvePath(path, visitor);
        }

        /// <summary>
        /// Creates an item by resolving the parent directory of path and letting a handler matching
        /// the parent's model type add the child. The last path segment is the new name. Save
        /// commits the affected scopes afterwards.
        /// </summary>
        protected override void NewItem(string path, string itemTypeName, object newItemValue)
        {
            string newName = Path.GetFileName(path);
            // A wildcard in the new name is a terminating error, because the name has to be stored
            // literally.
            if (WildcardPattern.ContainsWildcardCharacters(newName))
            {
                ThrowTerminatingError(new ErrorRecord(
                    new ArgumentException(Strings.ErrorNewItemInvalidName, "path"),
                    "InvalidName", ErrorCategory.InvalidArgument, newName));
            }

            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            // Parents with no handler below, such as a filter set, report NotSupported and create
            // nothing.
            visitor.DefaultHandler = NotSupportedHandler;
            visitor.ShouldProcessAction = "NewItem";
            visitor.FilterItems = false;
            visitor.FinishedAction = Save;

            // Under a scope, a new filter set is created. It is empty, or a copy of a single
            // filter set passed as the value. A value that converts to no filter set is refused
            // with an error.
            visitor.AssignHandler<Scope>((scope, scopePath) =>
            {
                if (!visitor.AcceptItem(scopePath, newName))
                {
                    return false;
                }

                var toCopy = ConvertPSObjects<FilterSetBase>(newItemValue).SingleOrDefault();
                if (newItemValue != null && toCopy == null)
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException(Strings.ErrorNewItemInvalidValueFilterSet),
                        "InvalidNewItemValue", ErrorCategory.InvalidArgument, newItemValue));
                    return false;
                }

                // Each setting in the source whose definition is not an installed setting type
                // needs confirmation. Declining it or choosing No to All abandons the whole copy.
                // Choosing Yes to All stops asking and copies every remaining setting.
                if (toCopy != null)
                {
                    var uninstalls = toCopy.Settings.Values.Where(s => !s.Definition.InstalledSettingType);

                    bool yesToAll = false;
                    bool noToAll = false;
                    foreach (var uninstalled in uninstalls)
                    {
                        if (!ShouldContinue(Strings.CopyUninstalledSetting(uninstalled.Definition.Name), "NewItem", ref yesToAll, ref noToAll))
                        {
                            return false;
                        }

                        if (yesToAll)
                        {
                            break;
                        }

                        if (noToAll)
                        {
                            return false;
                        }
                    }
                }

                // The name is assigned after CopyFrom so that it stays the final value. After
                // Commit, the committed set is looked up by name so that the object written out is
                // the stored one.
                FilterSet filterSet = scope.CreateFilterSet();
                if (toCopy != null)
                {
                    filterSet.CopyFrom(toCopy, newName);
                }

                filterSet.Name = newName;
                filterSet.Commit();
                WriteItemObject(scope.FilterSets.Single(f => f.Name == newName).ConvertToPSObject(), MakePath(scopePath, newName), true);
                return true;
            });
            // Under the templates scope, a new template's phase comes from the copied filter set
            // when one is given. Otherwise it comes from -ItemType, converted by
            // Utilities.Convert, and a missing -ItemType is an error.
            visitor.AssignHandler<TemplateScope>((templates, templatePath) =>
            {
                if (!visitor.AcceptItem(templatePath, newName))
                {
                    return false;
                }

                var toCopy = ConvertPSObjects<FilterSetBase>(newItemValue).SingleOrDefault();
                if (newItemValue != null && toCopy == null)
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException(Strings.ErrorNewItemInvalidValueFilterSet),
                        "InvalidNewItemValue", ErrorCategory.InvalidArgument, newItemValue));
                    return false;
                }

                Phase phase;
                if (toCopy != null)
                {
                    var uninstalls = toCopy.Settings.Values.Where(s => !s.Definition.InstalledSettingType);

                    bool yesToAll = false;
                    bool noToAll = false;
                    foreach (var uninstalled in uninstalls)
                    {
                        if (!ShouldContinue(Strings.CopyUninstalledSetting(uninstalled.Definition.Name), "NewItem", ref yesToAll, ref noToAll))
                        {
                            return false;
                        }

                        if (yesToAll)
                        {
                            break;
                        }

                        if (noToAll)
                        {
                            return false;
                        }
                    }

                    phase = toCopy.Phase;
                }
                else
                {
                    if (string.IsNullOrEmpty(itemTypeName))
                    {
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorNewItemItemTypeNotSet),
                            "ItemTypeRequired", ErrorCategory.InvalidArgument, newItemValue));
                        return false;
                    }
                    phase = Utilities.Convert<Phase>(itemTypeName);
                }
                Template template = TemplateManager.Create(newName, phase);
                if (toCopy != null)
                {
                    template.CopyFrom(toCopy, newName);
                }

                template.Commit();
                WriteItemObject(template.ConvertToPSObject(), MakePath(templatePath, newName), true);
                return true;
            });

            // Under a Filters collection, a filter passed as the value is cloned under the new
            // name. Otherwise a filter is built from -ItemType. The output path inserts the filter
            // type's attribute name between the collection and the new name.
            visitor.AssignHandler<FilterCollection>((filters, filtersPath) =>
            {
                if (!visitor.AcceptItem(filtersPath, newName))
                {
                    return false;
                }

                var filter = ConvertPSObjects<IFilter>(newItemValue).SingleOrDefault();
                FilterNode node = filter == null
                    ? NewItemCreateFilter(filters, itemTypeName, newItemValue, newName)
                    : NewItemAdoptFilter(filters, filter, newName);
                if (node == null)
                {
                    return false;
                }

                WriteItemObject(node.Filter.ConvertToPSObject(), MakePath(MakePath(filtersPath, node.Attribute.Name), newName), false);
                return true;
            });

            // Under a single filter type, the type comes from the node itself, so the filter
            // type's name takes the place of -ItemType. The filter is added to the parent
            // collection.
            visitor.AssignHandler<FilterType>((filterType, filterTypePath) =>
            {
                if (!visitor.AcceptItem(filterTypePath, newName))
                {
                    return false;
                }

                var filter = ConvertPSObjects<IFilter>(newItemValue).SingleOrDefault();
                FilterNode node = filter == null
                    ? NewItemCreateFilter(filterType.ParentCollection, filterType.Name, newItemValue, newName)
                    : NewItemAdoptFilter(filterType.ParentCollection, filter, newName);
                if (node == null)
                {
                    return false;
                }

                WriteItemObject(node.Filter.ConvertToPSObject(), MakePath(filterTypePath, newName), false);
                return true;
            });

            // Under a list inside a setting, the owning object may build the new element through
            // CreateNewItem. Failing that, the value is used, and failing that, the name itself.
            visitor.AssignHandler<IList>((list, listPath) =>
            {
                if (!visitor.AcceptItem(listPath, newName))
                {
                    return false;
                }

                // FindOwner looks one level above the list path. EnableOwner then switches the
                // owner's State to Enabled, so that adding data also turns the setting on.
                object owner = FindOwner(listPath);
                EnableOwner(owner);
                object toAdd = NewItemByOwner(owner, listPath, newName, itemTypeName, newItemValue) ?? newItemValue ?? newName;

                // The name is read as a one-based position when it is numeric: a name of "3"
                // passes 2 to InsertPSObject. A non-numeric name uses list.Count, so in a 4-item
                // list a name of "abc" passes 3. The index returned is the one written back out.
                int index;
                if (!int.TryParse(newName, out index))
                {
                    index = list.Count;
                }
                index = list.InsertPSObject(index - 1, toAdd);
                WriteItemObject(list.ExternalObject(index), MakePath(listPath, index.ExternalIndex()), true);

                return true;
            });
            // Under a dictionary, the new name is the key. An existing key is a terminating error,
            // raised before any confirmation is asked.
            visitor.AssignHandler<IDictionary>((dictionary, dictionaryPath) =>
            {
                if (dictionary.ContainsKey(newName))
                {
                    ThrowTerminatingError(new ErrorRecord(
                        new ArgumentException(Strings.ErrorItemExists(newName)),
                        "DuplicatedName", ErrorCategory.InvalidArgument, path));
                }

                if (!visitor.AcceptItem(dictionaryPath, newName))
                {
                    return false;
                }

                object owner = FindOwner(dictionaryPath);
                EnableOwner(owner);
                // Unlike the list case, a dictionary entry does not fall back to the name as its
                // value, so a missing owner result and no value add a null value.
                object toAdd = NewItemByOwner(owner, dictionaryPath, newName, itemTypeName, newItemValue) ?? newItemValue;

                dictionary.ConvertAndAdd(newName, toAdd);
                WriteItemObject(dictionary.ExternalObject(newName), MakePath(dictionaryPath, newName), true);
                return true;
            });

            // The parent directory is resolved, not path itself, because the item does not exist
            // yet and the handlers act on its container.
            ResolvePath(Path.GetDirectoryName(path), visitor);
        }

        /// <summary>
        /// Asks the owner object, through reflection, to build a new collection element. The method
        /// has to be public, named CreateNewItem, and take (string, string, string, object,
        /// RuntimeDefinedParameterDictionary), matched exactly. Without such a method the result is
        /// null and the caller uses its own fallback.
        /// </summary>
        private object NewItemByOwner(object owner, string path, string name, string itemTypeName, object newItemValue)
        {
            if (owner == null)
            {
                return null;
            }

            MethodInfo method = owner.GetType().GetMethod("CreateNewItem", new[] { typeof(string), typeof(string), typeof(string), typeof(object), typeof(RuntimeDefinedParameterDictionary) });
            if (method == null)
            {
                return null;
            }
            // The first argument is the last segment of the collection path, such as the list
            // property's name. Then come the new item name, the item type, the value and the bound
            // dynamic parameters.
            return method.Invoke(owner,
                new object[]
                {
                    Path.GetFileName(path),
                    name,
                    itemTypeName,
                    newItemValue,
                    DynamicParameters
                });
        }

        /// <summary>
        /// Places a copy of an existing filter in a collection. The copy is refused with an error
        /// and null when the target collection does not offer that filter's attribute. The source
        /// filter is cloned and never reused.
        /// </summary>
        private FilterNode NewItemAdoptFilter(FilterCollection newParent, IFilter toClone, string newName)
        {
            if (!newParent.AvailableFilters.Contains(newParent.GetAttribute(toClone)))
            {
                WriteError(new ErrorRecord(
                    new ArgumentException(Strings.ErrorCopyInvalidFilterType(newParent.GetAttribute(toClone).LocalizedName)),
                    "InvalidFilterType", ErrorCategory.InvalidArgument, toClone));
                return null;
            }

            IFilter newFilter = toClone.Clone();
            newFilter.Name = newName;
            return newParent.Add(newFilter);
        }

        /// <summary>
        /// Creates a filter from a type name and the dynamic parameters that New-Item bound. A null
        /// value defaults to the new name, so "New-Item Filters\Foo -ItemType x" uses "Foo" as the
        /// filter value.
        /// </summary>
        private FilterNode NewItemCreateFilter(FilterCollection newParent, string itemTypeName, object newItemValue, string newName)
        {
            if (newItemValue == null)
            {
                newItemValue = newName;
            }

            // The type name is matched as a case-insensitive prefix of an available filter name,
            // so "sec" can select "Security". If more than one filter name matches the prefix,
            // SingleOrDefault throws.
            string type = newParent.AvailableFilters.Where(f => f.Name.StartsWith(itemTypeName, StringComparison.CurrentCultureIgnoreCase))
                .Select(f => f.Name).SingleOrDefault();

            // An unknown type ends the command with a terminating error listing the valid filter
            // names, joined with commas.
            if (type == null)
            {
                string message = Strings.ErrorNewItemUnknownFilterType(
                    string.Join(", ", newParent.AvailableFilters.Select(f => f.Name).ToArray()));
                var err = new ErrorRecord(new ArgumentException(message, "itemTypeName"), "InvalidType", ErrorCategory.InvalidArgument, null);
                ThrowTerminatingError(err);
            }

            // The value is copied into the one public dynamic parameter property marked
            // FilterValueParameterAttribute, and only if the user has not already set that
            // property explicitly. If more than one property carries the mark, SingleOrDefault
            // throws.
            if (newItemValue != null && DynamicParameters != null)
            {
                PropertyInfo valueProvider = DynamicParameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty)
                    .Where(prop => prop.GetCustomAttributes(typeof(FilterValueParameterAttribute), true).Any())
                    .SingleOrDefault();

                object value = null;
                if (valueProvider != null
                    && valueProvider.GetValue(DynamicParameters, null) == null)
                {
                    value = ConvertPSObjects(valueProvider.PropertyType, newItemValue).SingleOrDefault();
                    if (value == null)
                    {
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorNewItemInvalidValueFilter),
                            "InvalidNewItemValue", ErrorCategory.InvalidArgument, newItemValue));
                        return null;
                    }
                    valueProvider.SetValue(DynamicParameters, value, null);
                }
            }

            return newParent.Add(newName, type, DynamicParameters);
        }

        /// <summary>
        /// Supplies the dynamic parameters that New-Item should offer for the target path. The
        /// parent is tried first, then the full path, and the base provider's answer is the last
        /// resort.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        protected override object NewItemDynamicParameters(string path, string itemTypeName, object newItemValue)
        {
            if (WildcardPattern.ContainsWildcardCharacters(Path.GetFileName(path)))
            {
                ThrowTerminatingError(new ErrorRecord(
                    new ArgumentException(Strings.ErrorNewItemInvalidName, "path"),
                    "InvalidName", ErrorCategory.InvalidArgument, path));
            }

            object rtn = null;
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ReadOnly = true;
            visitor.FilterItems = false;
            // In a Filters collection, the parameters depend on -ItemType. The filter type it
            // selects by prefix has a parameter type, which is created with its parameterless
            // constructor. Without -ItemType the result stays null.
            visitor.AssignHandler<FilterCollection>((filters, s) =>
            {
                IEnumerable<FilterAttribute> availableFilters = filters.AvailableFilters;
                if (!string.IsNullOrEmpty(itemTypeName))
                {
                    rtn = availableFilters.Where(f => f.Name.StartsWith(itemTypeName, StringComparison.CurrentCultureIgnoreCase))
                        .Select(f => f.DynamicParameters.GetConstructor(Type.EmptyTypes).Invoke(null)).SingleOrDefault();
                }
                // Each handler throws UserBreakException once it has an answer, instead of
                // returning, so the visitor goes no further after the first handled object.
                throw new UserBreakException();
            });

            visitor.AssignHandler<FilterType>((filterType, s) =>
            {
                rtn = filterType.Attribute.DynamicParameters.GetConstructor(Type.EmptyTypes).Invoke(null);
                throw new UserBreakException();
            });

            visitor.AssignHandler<IList>((c, listPath) =>
            {
                rtn = NewItemDynamicParametersByOwner(listPath, itemTypeName, newItemValue);
                throw new UserBreakException();
            });
            visitor.AssignHandler<IDictionary>((c, dictPath) =>
            {
                rtn = NewItemDynamicParametersByOwner(dictPath, itemTypeName, newItemValue);
                throw new UserBreakException();
            });

            // Resolving the parent covers a new item inside a collection. If that yields nothing,
            // the full path is tried for the case where it names an existing filter type or
            // collection. A not-found result there is ignored.
            ResolvePath(Path.GetDirectoryName(path), visitor);
            if (rtn == null)
            {
                try
                {
                    ResolvePath(path, visitor);
                }
                catch (FileNotFoundException)
                {
                }
                catch (DirectoryNotFoundException)
                {
                }
            }

            return rtn ?? base.NewItemDynamicParameters(path, itemTypeName, newItemValue);
        }

        /// <summary>
        /// Asks the object that owns a list or dictionary for New-Item dynamic parameters, through
        /// a public method NewItemDynamicParameters(string, string, object) found by reflection.
        /// The first argument is the collection's own name. A missing owner or method gives null.
        /// </summary>
        private RuntimeDefinedParameterDictionary NewItemDynamicParametersByOwner(string path, string itemTypeName, object newItemValue)
        {
            object owner = FindOwner(path);
            if (owner == null)
            {
                return null;
            }

            MethodInfo method = owner.GetType().GetMethod("NewItemDynamicParameters", new[] { typeof(string), typeof(string), typeof(object) });
            if (method == null)
            {
                return null;
            }

            return (RuntimeDefinedParameterDictionary)method.Invoke(owner, new[] { Path.GetFileName(path), itemTypeName, newItemValue });
        }

        /// <summary>
        /// Returns the object whose property holds the collection at path, by resolving the parent
        /// of path. A setting is unwrapped to its DataObject. A PSObject with a Value property is
        /// unwrapped to that value. Anything else, including null, is returned as found.
        /// </summary>
        private object FindOwner(string path)
        {
            object owner = GetMatchingObject(Path.GetDirectoryName(path));
            var setting = owner as SettingInstance;
            if (setting != null)
            {
                return setting.DataObject;
            }

            var pso = owner as PSObject;
            if (pso != null)
            {
                PSPropertyInfo actualValue = pso.Properties["Value"];
                if (actualValue != null)
                {
                    return actualValue.Value;
                }
            }

            return owner;
        }

        /// <summary>
        /// Sets a public State property to State.Enabled by reflection, if the owner's type has
        /// one, so adding data to a setting's collection also turns the setting on. Types without
        /// State are left unchanged.
        /// </summary>
        private static void EnableOwner(object owner)
        {
            PropertyInfo stateProperty = owner.GetType().GetProperty("State");
            if (stateProperty != null)
            {
                stateProperty.SetValue(owner, State.Enabled, null);
            }
        }

        /// <summary>
        /// Deletes the children of the parent directory whose names match the last path segment as
        /// a case-insensitive wildcard. For example, removing "Sets\Test*" deletes every matching
        /// filter set. Each deletion is subject to AcceptItem, which applies ShouldProcess and
        /// Include/Exclude.
        /// </summary>
        protected override void RemoveItem(string path, bool recurse)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ShouldProcessAction = "Remove";
            visitor.FilterItems = false;
            visitor.DefaultHandler = NotSupportedHandler;
            visitor.FinishedAction = Save;

            var pattern = new WildcardPattern(Path.GetFileName(path), WildcardOptions.Compiled | WildcardOptions.IgnoreCase);
            visitor.AssignHandler<Scope>((scope, scopePath) =>
            {
                FilterSet[] toDelete = scope.FilterSets
                    .Where(fs => pattern.IsMatch(fs.Name))
                    .Where(fs => visitor.AcceptItem(scopePath, fs.Name)).ToArray();

                // remove from underlying collection
                foreach (FilterSet filterSet in toDelete)
                {
                    // The unfiltered filter set cannot be deleted. It is reported and skipped, and
                    // the other matches are still deleted.
                    if (filterSet.IsUnfiltered)
                    {
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorRemoveItemUnfiltered),
                            "CannotRemoveUnfiltered", ErrorCategory.InvalidArgument, filterSet));
                        continue;
                    }

                    scope.DeleteFilterSet(filterSet);
                }

                // The handler reports success only if at least one deleted set was not the
                // unfiltered one, so a command that matched only the unfiltered set leaves Save
                // with nothing to commit for it.
                return toDelete.Any(f => !f.IsUnfiltered);
            });

            visitor.AssignHandler<TemplateScope>((templates, templatePath) =>
            {
                Template[] toDelete = templates.Templates
                    .Where(t => pattern.IsMatch(t.Name))
                    .Where(t => visitor.AcceptItem(templatePath, t.Name)).ToArray();

                TemplateManager.Delete(toDelete);

                return toDelete.Any();
            });

            visitor.AssignHandler<FilterType>((filters, filtersPath) =>
            {
                FilterNode[] toDelete = filters.Nodes
                    .Where(f => pattern.IsMatch(f.Filter.Name))
                    .Where(f => visitor.AcceptItem(filtersPath, f.Filter.Name)).ToArray();

                // remove from underlying collection
                foreach (FilterNode filter in toDelete)
                {
                    filters.ParentCollection.Remove(filter);
                }

                return toDelete.Any();
            });

            visitor.AssignHandler<IList>((list, listPath) =>
            {
                // List elements are matched by their external index text, not their content.
                // ToArray collects the matches before removal, because removing items changes the
                // positions that the index-based filter depends on.
                object[] toDelete = list
                    .Cast<object>()
                    .Where((f, i) =>
                    {
                        string index = i.ExternalIndex();
                        return pattern.IsMatch(index) && visitor.AcceptItem(listPath, index);
                    }).ToArray();

                foreach (object item in toDelete)
                {
                    list.Remove(item);
                }

                return toDelete.Any();
            });
            // Dictionary keys are compared by their ToString text. The keys are gathered into an
            // array first, so the dictionary is not changed while its key collection is being
            // enumerated.
            visitor.AssignHandler<IDictionary>((dictionary, dictionaryPath) =>
            {
                object[] toDelete = dictionary.Keys.Cast<object>()
                    .Where(k => pattern.IsMatch(k.ToString())
                        && visitor.AcceptItem(dictionaryPath, k.ToString())).ToArray();
                foreach (object item in toDelete)
                {
                    dictionary.Remove(item);
                }

                return toDelete.Any();
            });

            ResolvePath(Path.GetDirectoryName(path), visitor);
        }

        /// <summary>
        /// Drives created by this class are already DriveInfo and are returned unchanged. Any other
        /// drive needs the dynamic parameters bound by New-PSDrive, or creation fails with a
        /// ParameterBindingException.
        /// </summary>
        protected override PSDriveInfo NewDrive(PSDriveInfo drive)
        {
            if (drive is DriveInfo)
            {
                return drive;
            }

            var dynamicParameters = DynamicParameters as RuntimeDefinedParameterDictionary;
            if (dynamicParameters == null)
            {
                throw new ParameterBindingException();
            }

            // The -Templates switch selects a templates drive. Without it, DriveInfo reads the
            // policy-related parameters from the dictionary.
            DriveInfo toAdd = dynamicParameters["Templates"].IsSet
                ? new DriveInfo(drive, VersionTokenDecoder.CreateFromString("P=*"), new IScope[] { TemplateManager.LoadTemplates() })
                : new DriveInfo(drive, dynamicParameters);

            return base.NewDrive(toAdd);
        }

        /// <summary>
        /// Adds a Templates switch, in its own parameter set, to the dictionary that
        /// GpoDescriptors.Parameters returns. This separates New-PSDrive calls for the templates
        /// drive from those for policy drives.
        /// </summary>
        protected override object NewDriveDynamicParameters()
        {
            RuntimeDefinedParameterDictionary rtn = GpoDescriptors.Parameters;

            rtn["Templates"] = new RuntimeDefinedParameter("Templates", typeof(SwitchParameter),
                new Collection<Attribute>(new Attribute[]
                {
                    new ParameterAttribute { ParameterSetName = "Templates" }
                }));

            return rtn;
        }

        /// <summary>
        /// The drive is removed from the session before its resources are released, and only drives
        /// of this provider's type are disposed.
        /// </summary>
        protected override PSDriveInfo RemoveDrive(PSDriveInfo drive)
        {
            PSDriveInfo rtn = base.RemoveDrive(drive);
            var iDrive = drive as DriveInfo;
            if (iDrive != null)
            {
                iDrive.Dispose();
            }

            // A full collection is forced right after disposal, so memory held by the dropped
            // drive is reclaimed at removal time.
            GC.Collect(); // force GC collection.
            return rtn;
        }

        /// <summary>
        /// Renames the single object at path. Filter sets, templates and filter nodes are renamed
        /// through an edit copy that is committed. List items and dictionary entries change their
        /// index or key in place.
        /// </summary>
        protected override void RenameItem(string path, string newName)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ShouldProcessAction = "RenameItem";
            visitor.FinishedAction = Save;

            visitor.AssignHandler<FilterSet>((fs, fsPath) =>
            {
                // The unfiltered filter set keeps its fixed name. Renaming it is refused with an
                // error and the handler returns false.
                if (fs.IsUnfiltered)
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException(Strings.ErrorRenameItemUnfiltered),
                        "CannotRemoveUnfiltered", ErrorCategory.InvalidArgument, fs));
                    return false;
                }

                FilterSet edit = fs.BeginEdit();
                edit.Name = newName;
                edit.Commit();
                WriteItemObject(fs.ConvertToPSObject(), fsPath, true);
                return true;
            });

            visitor.AssignHandler<Template>((template, templatePath) =>
            {
                Template edit = template.BeginEdit();
                edit.Name = newName;
                edit.Commit();

                WriteItemObject(edit.ConvertToPSObject(), templatePath, true);
                return true;
            });

            visitor.AssignHandler<FilterNode>((filter, filterPath) =>
            {
                FilterNode edit = filter.BeginEdit();
                edit.Filter.Name = newName;
                edit.Commit();
                WriteItemObject(filter.Filter.ConvertToPSObject(), filterPath, false);
                return true;
            });

            visitor.DefaultHandler = (obj, objPath) =>
            {
                var item = obj as ListItem;
                if (item != null)
                {
                    // A list item's new name is read as an external index and stored internally.
                    // For example, if external indices are one-based, the name "2" maps to the
                    // second slot. The output path is rebuilt from the parent directory and the
                    // resulting index.
                    item.Index = newName.InternalIndex();
                    WriteItemObject(item, MakePath(Path.GetDirectoryName(objPath), item.Index.ExternalIndex()), true);
                    return true;
                }
                var dictItem = obj as DictionaryItem;
                if (dictItem != null)
                {
                    dictItem.Key = newName;
                    WriteItemObject(dictItem, MakePath(Path.GetDirectoryName(objPath), dictItem.Key.ToString()), true);
                    return true;
                }

                return NotSupportedHandler(obj, objPath);
            };

            ResolvePath(path, visitor);
        }

        /// <summary>
        /// Resets an item to an empty state rather than deleting it. The exact meaning depends on
        /// the model type, and collections are emptied in place.
        /// </summary>
        protected override void ClearItem(string path)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ShouldProcessAction = "ClearItem";
            visitor.DefaultHandler = NotSupportedHandler;
            visitor.FinishedAction = Save;

            // Clearing a filter set re-enables it, blanks the description, drops all filters and
            // sets every configured setting to NotConfigured. Each setting goes through its own
            // BeginEdit and Commit.
            visitor.AssignHandler<FilterSet>((fs, fsPath) =>
            {
                FilterSet edit = fs.BeginEdit();
                edit.Enabled = true;
                edit.Description = string.Empty;
                edit.Commit();
                fs.Filters.Clear();

                foreach (SettingInstance setting in fs.Settings.Values.Where(s => s.Configured))
                {
                    SettingInstance sedit = setting.BeginEdit();
                    sedit.State = State.NotConfigured;
                    sedit.Commit();
                }

                WriteItemObject(fs.ConvertToPSObject(), fsPath, true);
                return true;
            });

            visitor.AssignHandler<Template>((template, templatePath) =>
            {
                Template edit = template.BeginEdit();
                edit.Description = string.Empty;
                edit.Commit();

                foreach (SettingInstance setting in template.Settings.Values.Where(s => s.Configured))
                {
                    SettingInstance sedit = setting.BeginEdit();
                    sedit.State = State.NotConfigured;
                    sedit.Commit();
                }

                WriteItemObject(template.ConvertToPSObject(), templatePath, true);
                return true;
            });

            // A single setting goes back to its definition's defaults through RevertToDefault on
            // an edit copy.
            visitor.AssignHandler<SettingInstance>((node, nodePath) =>
            {
                SettingInstance edit = node.BeginEdit();
                edit.RevertToDefault();
                edit.Commit();
                WriteItemObject(node.ConvertToPSObject(), nodePath, true);
                return true;
            });

            visitor.AssignHandler<IList>((list, listPath) =>
            {
                list.Clear();
                WriteItemObject(list, listPath, true);
                return true;
            });
            visitor.AssignHandler<IDictionary>((dict, dictPath) =>
            {
                dict.Clear();
                WriteItemObject(dict, dictPath, true);
                return true;
            });
            ResolvePath(path, visitor);
        }

        protected override void CopyItem(string path, string copyPath, bool recurse)
        {
            CopyOrMove(path, copyPath, "CopyItem", false);
        }

        protected override void MoveItem(string path, string destination)
        {
            CopyOrMove(path, destination, "MoveItem", true);
        }

        /// <summary>
        /// Copy and move share one visitor, and only move may modify the source, which ReadOnly
        /// reflects. Handlers for each parent type come from the Copy helpers, and all of them
        /// share one CopyContext holding the source, destination and mode. The parent of the source
        /// is resolved so that the handlers see the container the items are taken from.
        /// </summary>
        private void CopyOrMove(string source, string destination, string action, bool move)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ShouldProcessAction = action;
            visitor.DefaultHandler = NotSupportedHandler;
            visitor.FinishedAction = Save;

            visitor.FilterItems = false;
            visitor.ReadOnly = !move;

            var validationContext = new CopyContext(this, visitor, source, destination, move);
            visitor.AssignHandler<Scope>(new ScopeCopy(validationContext).Copy);
            visitor.AssignHandler<TemplateScope>(new ScopeCopy(validationContext).Copy);
            visitor.AssignHandler<FilterCollection>(new FilterCopy(validationContext).Copy);
            visitor.AssignHandler<FilterType>(new FilterTypeCopy(validationContext).Copy);
            visitor.AssignHandler<IList>(new ListCopy(validationContext).Copy);
            visitor.AssignHandler<IDictionary>(new DictionaryCopy(validationContext).Copy);

            ResolvePath(Path.GetDirectoryName(source), visitor);
        }

        /// <summary>
        /// Writes selected properties of each object that path resolves to, taken from its
        /// TypeDescriptor properties. Each name in the pick list is a case-insensitive wildcard. An
        /// empty or null pick list selects all properties.
        /// </summary>
        public void GetProperty(string path, Collection<string> providerSpecificPickList)
        {
            Tracer.Provider.Entry(Accessibility.Private, "Provider", "GetProperty");
            Tracer.Provider.Info("Provider::GetProperty, path = {0}", path);

            // The pick-list patterns are built lazily and only used when the list has entries.
            var wildcards = providerSpecificPickList.Select(prop => new
            {
                prop,
                pattern = new WildcardPattern(prop, WildcardOptions.IgnoreCase)
            });

            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ExternalObject);
            visitor.IncludeHidden = true;
            visitor.DefaultHandler = (item, itemPath) =>
            {
                if (item.GetType().IsIgnoredType())
                {
                    return false;
                }

                IEnumerable<PropertyDescriptor> matches = new PropertyDescriptor[0];
                IEnumerable<PropertyDescriptor> descriptors = TypeDescriptor.GetProperties(item).Cast<PropertyDescriptor>();
                if (providerSpecificPickList != null && providerSpecificPickList.Count > 0)
                {
                    foreach (var wildcard in wildcards)
                    {
                        IEnumerable<PropertyDescriptor> found = descriptors.Where(p => wildcard.pattern.IsMatch(p.Name));
                        // A literal property name that matches nothing is reported as an error. A
                        // wildcard that matches nothing is silently ignored, in line with how the
                        // shell treats patterns.
                        if (!found.Any()
                            && !WildcardPattern.ContainsWildcardCharacters(wildcard.prop))
                        {
                            WriteError(new ErrorRecord(
                                new ArgumentException(Strings.ErrorPropertyNotFound(wildcard.prop, itemPath)),
                                "PSArgumentException", ErrorCategory.InvalidArgument, itemPath));
                        }

                        matches = matches.Concat(found.ToArray());
                    }
                }
                else
                {
                    matches = descriptors;
                }

                if (!matches.Any())
                {
                    return false;
                }

                var psObject = new PSObject();
                // Distinct removes duplicates when patterns overlap. With the pick list "Name" and
                // "N*", the Name property is written only once.
                foreach (PropertyDescriptor p in matches.Distinct())
                {
                    psObject.Properties.Add(new ActionProperty<object>(p, item));
                }
                WritePropertyObject(psObject, itemPath);
                return true;
            };

            ResolvePath(path, visitor);
            Tracer.Provider.Exit(Accessibility.Private, "Provider", "GetProperty");
        }

        public object GetPropertyDynamicParameters(string path, Collection<string> providerSpecificPickList)
        {
            return null;
        }

        /// <summary>
        /// Applies the properties of a PSObject to the object at path. Model objects are edited on
        /// a BeginEdit copy and committed only if ApplyDirectly changed something. If nothing
        /// changed, the handler returns false and the edit is not committed.
        /// </summary>
        public void SetProperty(string path, PSObject propertyValue)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ShouldProcessAction = "SetProperty";
            visitor.FinishedAction = Save;

            visitor.AssignHandler<FilterSet>((fs, fsPath) =>
            {
                FilterSet item = fs.BeginEdit();
                if (!ApplyDirectly(item, propertyValue))
                {
                    return false;
                }

                item.Commit();
                WritePropertyObject(fs.ConvertToPSObject(), fsPath);
                return true;
            });

            visitor.AssignHandler<Template>((t, templatePath) =>
            {
                Template item = t.BeginEdit();
                if (!ApplyDirectly(item, propertyValue))
                {
                    return false;
                }

                item.Commit();
                WritePropertyObject(t.ConvertToPSObject(), templatePath);
                return true;
            });

            visitor.AssignHandler<FilterNode>((filter, filterPath) =>
            {
                FilterNode node = filter.BeginEdit();

                if (!ApplyDirectly(node.Filter, propertyValue))
                {
                    return false;
                }

                node.Commit();

                WritePropertyObject(filter.Filter.ConvertToPSObject(), filterPath);
                return true;
            });

            visitor.AssignHandler<SettingInstance>((node, nodePath) =>
            {
                SettingInstance edit = node.BeginEdit();

                // Whether a State property was supplied is decided by the property name, compared
                // without regard to case. If one was supplied, ApplyDirectly sets it from the
                // value instead.
                if (!propertyValue.Properties.Any(p => p.Name.Equals("State", StringComparison.CurrentCultureIgnoreCase)))
                {
                    // default state is enabling
                    edit.State = State.Enabled;
                }

                if (!ApplyDirectly(edit.DataObject, propertyValue))
                {
                    return false;
                }
                try
                {
                    // Commit can reject the data as invalid by throwing InvalidOperationException.
                    // That is written as a ValidationFailed error for this setting instead of
                    // ending the whole command.
                    edit.Commit();
                    WritePropertyObject(node.ConvertToPSObject(), nodePath);
                    return true;
                }
                catch (InvalidOperationException e)
                {
                    WriteError(new ErrorRecord(e, "ValidationFailed", ErrorCategory.InvalidOperation, node.ConvertToPSObject()));
                    return false;
                }
            });

            // For lists, each property name selects the element to replace, with the property's
            // value converted into it by ReplacePSObject.
            visitor.AssignHandler<IList>((IList list, string listPath) =>
            {
                foreach (PSPropertyInfo psprop in propertyValue.Properties)
                {
                    list.ReplacePSObject(psprop.Name, psprop.Value);
                }
                WritePropertyObject(list, listPath);

                return true;
            });

            // For dictionaries, each property becomes a key and value, added through
            // ConvertAndAdd.
            visitor.AssignHandler<IDictionary>((IDictionary dictionary, string dictionaryPath) =>
            {
                foreach (PSPropertyInfo psprop in propertyValue.Properties)
                {
                    dictionary.ConvertAndAdd(psprop.Name, psprop.Value);
                }
                WritePropertyObject(dictionary, dictionaryPath);

                return true;
            });

            // Any other object is changed in place, with no edit copy or commit step.
            visitor.DefaultHandler = (item, itemPath) =>
            {
                if (!ApplyDirectly(item, propertyValue))
                {
                    return false;
                }

                WritePropertyObject(item, itemPath);
                return true;
            };

            ResolvePath(path, visitor);
        }

        public object SetPropertyDynamicParameters(string path, PSObject propertyValue)
        {
            return null;
        }

        /// <summary>
        /// Resets the named properties, with a different set of supported names for each model
        /// type. A name that is refused or unknown produces an error for that name only. The edit
        /// is still committed with the other changes.
        /// </summary>
        public void ClearProperty(string path, Collection<string> propertyToClear)
        {
            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ShouldProcessAction = "ClearProperty";
            visitor.DefaultHandler = NotSupportedHandler;
            visitor.FinishedAction = Save;

            visitor.AssignHandler<FilterSet>((fs, fsPath) =>
            {
                FilterSet edit = fs.BeginEdit();

                foreach (string prop in propertyToClear)
                {
                    // Name and Priority define the filter set's identity and order, so they cannot
                    // be cleared. Enabled resets to true, not false.
                    if (prop.Equals("Name", StringComparison.CurrentCultureIgnoreCase)
                        || prop.Equals("Priority", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // handle invalid properties
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorClearPropertyInvalid(prop)),
                            "InvalidClear", ErrorCategory.InvalidArgument, prop));
                    }
                    else if (prop.Equals("Enabled", StringComparison.CurrentCultureIgnoreCase))
                    {
                        edit.Enabled = true;
                    }
                    else if (prop.Equals("Description", StringComparison.CurrentCultureIgnoreCase))
                    {
                        edit.Description = string.Empty;
                    }
                    else
                    {
                        // handle unknown properties
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorClearPropertyUnknown(prop)),
                            "UnknownProperty", ErrorCategory.InvalidArgument, prop));
                    }
                }

                edit.Commit();
                WritePropertyObject(fs.ConvertToPSObject(), fsPath);
                return true;
            });

            visitor.AssignHandler<Template>((template, templatePath) =>
            {
                Template edit = template.BeginEdit();

                foreach (string prop in propertyToClear)
                {
                    if (prop.Equals("Name", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // handle invalid properties
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorClearPropertyInvalid(prop)),
                            "InvalidClear", ErrorCategory.InvalidArgument, prop));
                    }
                    else if (prop.Equals("Description", StringComparison.CurrentCultureIgnoreCase))
                    {
                        edit.Description = string.Empty;
                    }
                    else
                    {
                        // handle unknown properties
                        WriteError(new ErrorRecord(
                            new ArgumentException(Strings.ErrorClearPropertyUnknown(prop)),
                            "UnknownProperty", ErrorCategory.InvalidArgument, prop));
                    }
                }

                edit.Commit();
                WritePropertyObject(template.ConvertToPSObject(), templatePath);
                return true;
            });

            visitor.AssignHandler<SettingInstance>((node, nodePath) =>
            {
                SettingInstance edit = node.BeginEdit();
                // Clearing a setting's properties restores their default values. Each name is
                // matched to the definition's Defaults by comparing upper-case forms, so "count"
                // resets the property named "Count". Names with no default are skipped without an
                // error.
                IEnumerable<KeyValuePair<PropertyInfo, object>> defaults = from prop in propertyToClear
                                                                           join defaultDefinition in node.Definition.Defaults
                                                                               on prop.ToUpperInvariant() equals defaultDefinition.Key.Name.ToUpperInvariant()
                                                                           select defaultDefinition;

                foreach (var item in defaults)
                {
                    item.Key.SetValue(edit.DataObject, item.Value, null);
                }

                edit.Commit();

                WritePropertyObject(node.ConvertToPSObject(), nodePath);
                return true;
            });

            ResolvePath(path, visitor);
        }

        public object ClearPropertyDynamicParameters(string path, Collection<string> propertyToClear)
        {
            return null;
        }

        /// <summary>
        /// Both overloads report whether any property was actually set, and SetProperty uses that
        /// result to decide whether to commit.
        /// </summary>
        private bool ApplyDirectly(object item, PSObject propertyValue)
        {
            return ApplyDirectly(item, propertyValue.Properties.Select(p => new KeyValuePair<string, object>(p.Name, p.Value)));
        }

        private bool ApplyDirectly(object item, IEnumerable<KeyValuePair<string, object>> propertyValues)
        {
            // This is a group join, so every supplied name appears once. It carries its single
            // matching descriptor, or null, and the case of the name is ignored.
            var matches =
                  from value in propertyValues
                  join descriptor in TypeDescriptor.GetProperties(item).Cast<PropertyDescriptor>()
                      on value.Key.ToUpperInvariant() equals descriptor.Name.ToUpperInvariant() into matchingDescriptor
                  select new { Descriptor = matchingDescriptor.SingleOrDefault(), Name = value.Key, value.Value };

            bool changed = false;
            foreach (var match in matches)
            {
                PropertyDescriptor prop = match.Descriptor;

                // A missing "Value" property falls back to a "Values" property, so a setting whose
                // data is a collection can be set with -Value.
                if (prop == null
                    && string.Equals(match.Name, "Value", StringComparison.OrdinalIgnoreCase))
                {
                    prop = TypeDescriptor.GetProperties(item).Cast<PropertyDescriptor>().Where(d => d.Name.Equals("Values", StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
                }

                if (prop == null)
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException(Strings.ErrorClearPropertyUnknown(match.Name)),
                        "PropertyNotFound", ErrorCategory.InvalidArgument, item));
                    continue;
                }

                if (!prop.IsReadOnly)
                {
                    // The value is converted to the property's type, and only the first converted
                    // element is used. A list of values given for a scalar property keeps the
                    // first one.
                    var converted = ConvertPSObjects(prop.PropertyType, match.Value).First();
                    if (converted == null && prop.PropertyType.IsValueType)
                    {
                        // A value that does not convert (an unknown enumeration name) is refused with
                        // the shell's reason, not stored as the type's default.
                        try
                        {
                            // ConvertTo is called only to get the exception text. Its result is
                            // discarded, and the property is not set either way.
                            LanguagePrimitives.ConvertTo(match.Value, prop.PropertyType, CultureInfo.InvariantCulture);
                        }
                        catch (PSInvalidCastException e)
                        {
                            WriteError(new ErrorRecord(e, "InvalidValue", ErrorCategory.InvalidArgument, item));
                        }
                        continue;
                    }

                    prop.SetValue(item, converted);
                    changed = true;
                    continue;
                }

                // property is read-only
                if (!typeof(IList).IsAssignableFrom(prop.PropertyType))
                {
                    WriteError(new ErrorRecord(
                        new ArgumentException(Strings.ErrorPropertyReadOnly(match.Name)),
                        "PropertyReadOnly", ErrorCategory.InvalidArgument, item));
                    continue;
                }
                // property is read-only
                IList collection = (IList)prop.GetValue(item);
                // A read-only collection property is replaced by contents rather than by
                // reference. It is cleared, then refilled with every converted value, each
                // converted to the collection's generic element type or to object.
                Type itemType = collection.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(object);

                collection.Clear();

                foreach (object value in ConvertPSObjects(itemType, match.Value))
                {
                    collection.Add(value);
                    changed = true;
                }
            }

            // Clearing a collection and adding nothing, or setting only properties that failed,
            // leaves changed false.
            return changed;
        }

        private static IEnumerable<T> ConvertPSObjects<T>(object value)
        {
            return ConvertPSObjects(typeof(T), value).Cast<T>();
        }

        /// <summary>
        /// Turns a value from the shell into a lazy sequence of objects of the destination type. A
        /// script block is run first and its output used. A string or any other non-enumerable
        /// value becomes a single element.
        /// </summary>
        private static IEnumerable<object> ConvertPSObjects(Type destination, object value)
        {
            var script = value as ScriptBlock;
            if (script != null)
            {
                value = script.Invoke();
            }

            var enumerable = value as IEnumerable;
            // Strings are enumerable as characters, so they are wrapped explicitly. Without this,
            // "abc" would convert as three separate items.
            if (enumerable == null || value is string)
            {
                enumerable = new[] { value };
            }

            foreach (object o in enumerable)
            {
                yield return Utilities.Convert(destination, o);
            }
        }

        /// <summary>
        /// Returns help for the item at path. New-PSDrive help is read from an embedded resource.
        /// Other help comes from setting definitions, filter attributes or collection owners,
        /// depending on the type of the object at path.
        /// </summary>
        public string GetHelpMaml(string helpItemName, string path)
        {
            if (helpItemName == "New-PSDrive")
            {
                var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("Obrotro.GroupPolicy.PowerShellProvider.Help.New-PSDrive.xml"));
                return reader.ReadToEnd();
            }

            ModelVisitor visitor = CreateVisitor(ResolvePathTarget.ModelObject);
            visitor.ReadOnly = true;
            string rtn = null;
            // Container types have handlers that return true without setting rtn, so help
            // requested there returns null instead of going to the DefaultHandler.
            visitor.AssignHandler<IEnumerable<Scope>>((m, matchingPath) => true);
            visitor.AssignHandler<Scope>((scope, matchingPath) => true);
            visitor.AssignHandler<TemplateScope>((scope, matchingPath) => true);
            visitor.AssignHandler<FilterSet>((fs, matchingPath) => true);
            visitor.AssignHandler<FilterCollection>((fc, matchingPath) => true);
            visitor.AssignHandler<IFilter>((filter, matchingPath) => true);
            visitor.AssignHandler<CategoryTree>((category, matchingPath) => true);

            visitor.AssignHandler<SettingInstance>((node, matchingPath) =>
            {
                // Each newline in the explanation is replaced with a closed paragraph, an empty
                // paragraph and a new one. A multi-line explanation therefore becomes separate
                // MAML paragraphs.
                const string PARA = "</maml:para><maml:para /><maml:para>";

                var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("Obrotro.GroupPolicy.PowerShellProvider.Help.SettingHelpTemplate.xml"));
                // The embedded template is a format string that takes three values: the
                // explanation, the enum input types and the path. Any literal braces in it would
                // have to be doubled for string.Format.
                string xml = string.Format(CultureInfo.CurrentCulture, reader.ReadToEnd(),
                    node.Definition.LocalizedExplanation.Replace("\n", PARA),
                    FormatEnumsForHelp(node.Definition.StringTables), matchingPath);

                var doc = new XmlDocument();
                // With a null XmlResolver, loading the generated XML resolves no external entities
                // or DTDs.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                var manager = new XmlNamespaceManager(doc.NameTable);
                manager.AddNamespace("command", "http://schemas.microsoft.com/maml/dev/command/2004/10");

                // The cmdlet name is split at its first hyphen into a verb and a noun. For
                // example, "Set-ItemProperty" selects the template's command whose details have
                // verb "Set" and noun "ItemProperty".
                string[] split = helpItemName.Split(new[] { '-' }, 2);
                string pathSepcifier = "/settingTemplates/command:command/command:details[command:verb='" + split[0] + "' and command:noun='" + split[1] + "']";
                XmlNode specificHelp = doc.SelectSingleNode(pathSepcifier, manager);

                // If the template has no command entry for that verb and noun, the whole generated
                // document is returned. Otherwise only the matching command element is returned.
                if (specificHelp == null)
                {
                    rtn = xml;
                    return true;
                }

                rtn = specificHelp.ParentNode.OuterXml;
                return true;
            });

            visitor.AssignHandler<FilterType>((type, matchingPath) =>
            {
                rtn = type.Attribute.GetHelpMaml(helpItemName);
                return true;
            });

            visitor.AssignHandler<IList>((list, matchingPath) =>
            {
                rtn = GetHelpByOwner(matchingPath, helpItemName);
                return true;
            });

            visitor.AssignHandler<IDictionary>((dictionary, matchingPath) =>
            {
                rtn = GetHelpByOwner(matchingPath, helpItemName);
                return true;
            });

            // For any other object, help comes from its parent path, reached by calling this
            // method again with the parent directory.
            visitor.DefaultHandler = (item, itemPath) =>
            {
                rtn = GetHelpMaml(helpItemName, Path.GetDirectoryName(itemPath));
                return true;
            };

            ResolvePath(path, visitor);

            return rtn;
        }

        /// <summary>
        /// Builds a MAML inputTypes element that lists, for each enum type in the setting's string
        /// tables, its "key = value" pairs on separate lines. Tables keyed by non-enum types are
        /// left out.
        /// </summary>
        private static string FormatEnumsForHelp(IDictionary<Type, IDictionary> stringTables)
        {
            XNamespace maml = "http://schemas.microsoft.com/maml/2004/10";
            XNamespace command = "http://schemas.microsoft.com/maml/dev/command/2004/10";
            XNamespace dev = "http://schemas.microsoft.com/maml/dev/2004/10";

            IEnumerable<XElement> inputType = from table in stringTables
                                              where table.Key.IsEnum
                                              select new
                                              {
                                                  table,
                                                  pairs = from key in table.Value.Keys.Cast<object>()
                                                          select string.Format(CultureInfo.CurrentCulture, "{0} = {1}", key, table.Value[key])
                                              } into a
                                              select new XElement(command + "inputType",
                                                new XElement(dev + "type", new XElement(maml + "name", Strings.Enumeration(a.table.Key.FullName))),
                                                new XElement(maml + "description", new XElement(maml + "para", string.Join("\n", a.pairs.ToArray())))
                                              );

            var element = new XElement(command + "inputTypes", inputType);
            return element.ToString();
        }

        /// <summary>
        /// Asks the owner of a list or dictionary for help, through a public GetHelpMaml(string)
        /// method found by reflection. The result is null when there is no owner or no such method.
        /// </summary>
        private string GetHelpByOwner(string path, string helpItemName)
        {
            object owner = FindOwner(path);
            if (owner == null)
            {
                return null;
            }

            MethodInfo method = owner.GetType().GetMethod("GetHelpMaml", new[] { typeof(string) });
            if (method == null)
            {
                return null;
            }
            return (string)method.Invoke(owner, new object[] { helpItemName });
        }

        /// <summary>
        /// Finds the DriveInfo that handles a path. The current drive is used when the path is
        /// empty, has no colon, or starts with that drive's root. Otherwise the text before the
        /// first colon is looked up with Get-PSDrive, so "Templates:\X" looks up "Templates".
        /// </summary>
        internal DriveInfo GetDrive(string path)
        {
            var iDrive = PSDriveInfo as DriveInfo;
            if (iDrive != null)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return iDrive;
                }
                if (!path.Contains(':'))
                {
                    return iDrive;
                }
                if (path.StartsWith(iDrive.Root, StringComparison.OrdinalIgnoreCase))
                {
                    return iDrive;
                }
            }

            string drive = path.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            Collection<PSObject> result = InvokeCommand.InvokeScript(false, InvokeCommand.NewScriptBlock("Get-PSDrive -LiteralName $args[0]"), null, drive);
            iDrive = result.Select(p => p.BaseObject).FirstOrDefault() as DriveInfo;
            // A drive that does not exist, or that belongs to another provider and so is not a
            // DriveInfo, counts as not found.
            if (iDrive == null)
            {
                throw new DirectoryNotFoundException(Strings.ErrorDriveNotFound(drive));
            }

            return iDrive;
        }

        /// <summary>
        /// Model errors become non-terminating errors: ArgumentException, InvalidOperationException
        /// and DBConcurrencyException, the last as ResourceBusy. FileNotFoundException and
        /// DirectoryNotFoundException are not caught here, so callers such as ItemExists and
        /// HasChildItems handle them.
        /// </summary>
        private void ResolvePath(string path, ModelVisitor visitor)
        {
            try
            {
                GetDrive(path).ResolvePath(path, visitor);
            }
            catch (ArgumentException ae)
            {
                WriteError(ae, ErrorCategory.InvalidArgument);
            }
            catch (InvalidOperationException ioe)
            {
                WriteError(ioe, ErrorCategory.InvalidOperation);
            }
            catch (DBConcurrencyException e)
            {
                WriteError(e, ErrorCategory.ResourceBusy);
            }
        }

        internal void WriteError(Exception e, ErrorCategory category)
        {
            WriteError(new ErrorRecord(e, "error", category, null));
        }

        /// <summary>
        /// Every operation visitor gets the cmdlet's -Include and -Exclude, so they narrow what the
        /// handlers see.
        /// </summary>
        private ModelVisitor CreateVisitor(ResolvePathTarget target)
        {
            return new ModelVisitor(this, target, Include, Exclude);
        }

        /// <summary>
        /// Looks up the model object at path with no Include or Exclude filtering and without
        /// modifying anything. If the path matches several objects, the one visited last is
        /// returned. If it matches nothing, the result is null.
        /// </summary>
        internal object GetMatchingObject(string path)
        {
            ModelVisitor visitor = new ModelVisitor(this, ResolvePathTarget.ModelObject, null, null)
            {
                ReadOnly = true,
                FilterItems = false
            };

            object rtn = null;
            visitor.DefaultHandler = (o, s) =>
            {
                rtn = o;
                return true;
            };
            ResolvePath(path, visitor);

            return rtn;
        }

        /// <summary>
        /// Hides the protected base member behind a public getter, so other code holding the
        /// provider can pass its ProviderInfo when creating drives.
        /// </summary>
        public new ProviderInfo ProviderInfo
        {
            get { return base.ProviderInfo; }
        }

        /// <summary>
        /// Finds the scope an item belongs to. Paths on the Templates drive give the template
        /// scope. For other paths, the first two segments are joined and resolved:
        /// "G:\Domain\Sets\X" resolves "G:" with "Domain". Fewer than two segments gives null.
        /// </summary>
        internal IScope ScopeOf(string path)
        {
            if (path.StartsWith("Templates:", StringComparison.OrdinalIgnoreCase))
            {
                return TemplateManager.LoadTemplates();
            }

            string[] split = path.Split(DriveInfo.PathSeparators);
            return split.Length < 2 ? null
                : GetMatchingObject(MakePath(split[0], split[1])) as IScope;
        }

        /// <summary>
        /// Used as the fallback handler for object types an operation cannot act on. It reports
        /// NotSupported for the path and returns false, so that object does not count as handled.
        /// </summary>
        private bool NotSupportedHandler(object item, string itemPath)
        {
            WriteError(new ErrorRecord(new NotSupportedException(), "NotSupported", ErrorCategory.InvalidType, itemPath));
            return false;
        }

        /// <summary>
        /// Runs after a write visitor finishes. If nothing matched, it does nothing. Otherwise it
        /// saves each distinct scope that was visited, once per scope, using the drive of the first
        /// path that reached that scope.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Save(bool matched, IEnumerable<KeyValuePair<string, IScope>> visitedScopes)
        {
            if (!matched)
            {
                //nothing changed, no cleanup needed and nothing to save
                return;
            }

            //get unique drives
            var driveToVisit =
                from s in visitedScopes.Select(p => p.Value).Distinct().Where(s => s != null)
                let path = visitedScopes.First(p => p.Value == s).Key
                select new { Scope = s, Drive = GetDrive(path) };

            foreach (var scopeAndDrive in driveToVisit)
            {
                // A drive without automatic write-back is only marked as needing a save, and its
                // scope is not saved now.
                if (!scopeAndDrive.Drive.AutoWriteBack)
                {
                    scopeAndDrive.Drive.SaveNeeded = true;
                    continue;
                }

                var stopWatch = new Stopwatch();
                // Each scope's save failure is reported as an error without stopping the saves of
                // other scopes. The finally block logs the elapsed time even when the save fails.
                try
                {
                    WriteVerbose(scopeAndDrive.Drive.Name + ": " + Strings.VerboseSaving);
                    stopWatch.Start();
                    scopeAndDrive.Scope.Save();
                }
                catch (Exception e)
                {
                    this.WriteError(e, ErrorCategory.NotSpecified);
                }
                finally
                {
                    stopWatch.Stop();
                    WriteDebug(Strings.VerboseSavingFinished(stopWatch.ElapsedMilliseconds));
                }
            }
        }
    }
}
#pragma warning restore 1591
