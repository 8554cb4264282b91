/*
 * Builds a tree of categories from setting definitions and stores each setting at the node its
 * category path names. PlaceNewChild splits the setting's category on backslash or slash and
 * localizes it with resources resolved from the container. It then walks down from the root,
 * reusing or creating child nodes. Metadata entries whose keys start with "LegacyName" give extra
 * paths whose last segment is an alias, and the setting is also stored under that alias in legacy
 * dictionaries. Nodes created only for legacy paths sit on a separate list until a real setting
 * path reaches them, and then they move to the main list. DeepCopy clones the node structure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Collections.ObjectModel;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Microsoft.Practices.Unity;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.DataModel
{
    [DebuggerDisplay("CategoryTree {Name}")]
    public class CategoryTree
    {
        private readonly IUnityContainer _container;

        /// <summary>
        /// Exposed live through the read-only wrappers built in the constructors.
        /// </summary>
        private readonly ObservableCollection<SettingDefinition> _settings = new ObservableCollection<SettingDefinition>();
        /// <summary>
        /// Not readonly because DeepCopy replaces it on the clone together with its wrapper.
        /// </summary>
        private ObservableCollection<CategoryTree> _subCategories = new ObservableCollection<CategoryTree>();

        private readonly Dictionary<string, SettingDefinition> _legacySettings = new Dictionary<string, SettingDefinition>();
        private ObservableCollection<CategoryTree> _legacySubcategories = new ObservableCollection<CategoryTree>();

        /// <summary>
        /// Creates the root node, which has empty names and paths and no parent.
        /// </summary>
        internal CategoryTree(IUnityContainer container)
        {
            _container = container;

            Name = string.Empty;
            LocalizedName = string.Empty;
            Path = string.Empty;
            LocalizedPath = string.Empty;
            Subcategories = new ReadOnlyObservableCollection<CategoryTree>(_subCategories);
            Settings = new ReadOnlyObservableCollection<SettingDefinition>(_settings);
            LegacySubcategories = new ReadOnlyObservableCollection<CategoryTree>(_legacySubcategories);
            LegacySettings = new ReadOnlyDictionary<string, SettingDefinition>(_legacySettings);
        }

        /// <summary>
        /// Creates a child node that shares the parent's container and builds its paths from the
        /// parent's paths.
        /// </summary>
        private CategoryTree(string name, string localizedName, CategoryTree parent)
        {
            _container = parent._container;

            Name = name;
            LocalizedName = localizedName;
            Parent = parent;
            Path = JoinCategory(Parent.Path, Name);
            LocalizedPath = JoinCategory(Parent.LocalizedPath, LocalizedName);
            Subcategories = new ReadOnlyObservableCollection<CategoryTree>(_subCategories);
            Settings = new ReadOnlyObservableCollection<SettingDefinition>(_settings);
            LegacySubcategories = new ReadOnlyObservableCollection<CategoryTree>(_legacySubcategories);
            LegacySettings = new ReadOnlyDictionary<string, SettingDefinition>(_legacySettings);
        }

        public string Name { get; private set; }
        public string LocalizedName { get; private set; }
        public string Path { get; private set; }
        public string LocalizedPath { get; private set; }
        public VersionToken SupportedVersions { get; private set; }

        public CategoryTree Parent { get; private set; }
        public ReadOnlyObservableCollection<CategoryTree> Subcategories { get; private set; }
        public ReadOnlyObservableCollection<SettingDefinition> Settings { get; private set; }

        public ReadOnlyDictionary<string, SettingDefinition> LegacySettings { get; private set; }
        public ReadOnlyObservableCollection<CategoryTree> LegacySubcategories { get; private set; }
        public VersionToken LegacySupportedVersions { get; private set; }

        internal void PlaceNewChild(SettingDefinition setting)
        {
            PlaceNewChild(SplitCategory(setting.Category), LocalizeCategory(setting, _container.Resolve<IExtensionResources>()), setting);
            // For a legacy entry such as "A\B\Old", "Old" is the alias and "A", "B" are the path
            // walked from this node.
            foreach (var legacyCategory in setting.Metadata.Where(p => p.Key.StartsWith("LegacyName", StringComparison.OrdinalIgnoreCase)).Select(p => p.Value))
            {
                var splitCategory = SplitCategory(legacyCategory).ToArray();

                PlaceNewLegacyChild(splitCategory[splitCategory.Length-1], splitCategory.Take(splitCategory.Length-1), setting);
            }
        }

        internal CategoryTree DeepCopy()
        {
            // MemberwiseClone copies references, so the clone shares the settings collection, the
            // legacy settings dictionary and their wrappers with the original node; only the
            // subcategory lists are rebuilt below.
            var newCategory = (CategoryTree)MemberwiseClone();

            newCategory._subCategories = new ObservableCollection<CategoryTree>(CopyCategoryList(newCategory, Subcategories));
            newCategory.Subcategories = new ReadOnlyObservableCollection<CategoryTree>(newCategory._subCategories);

            newCategory._legacySubcategories = new ObservableCollection<CategoryTree>(CopyCategoryList(newCategory, LegacySubcategories));
            newCategory.LegacySubcategories = new ReadOnlyObservableCollection<CategoryTree>(newCategory._legacySubcategories);

            return newCategory;
        }

        /// <summary>
        /// Deep-copies each child and points the copy's Parent at the new node, so the copied
        /// subtree links to the clone and not to the original.
        /// </summary>
        private IEnumerable<CategoryTree> CopyCategoryList(CategoryTree newParent, IEnumerable<CategoryTree> categories)
        {
            foreach (var child in categories)
            {
                var newchild = child.DeepCopy();
                newchild.Parent = newParent;
                yield return newchild;
            }
        }

        private void PlaceNewChild(IEnumerable<string> path, IEnumerable<string> localizedPath, SettingDefinition child)
        {
            // Each node on the walk, the root included, ORs in the setting's versions, so a node
            // covers every setting placed at or below it.
            SupportedVersions |= child.SupportedVersions;

            //take the next category of the path
            string toFind = path.FirstOrDefault();
            // An empty first segment means the path is used up, so the setting belongs to this
            // node.
            if (string.IsNullOrEmpty(toFind))
            {
                _settings.Add(child);
                return;
            }

            //see if the child already exists for the setting
            CategoryTree toAdd = Subcategories.SingleOrDefault(n => n.Name.Equals(toFind, StringComparison.CurrentCultureIgnoreCase));

            //if no child exists for category
            if (toAdd == null)
            {
                //move from legacy list to main
                toAdd = LegacySubcategories.SingleOrDefault(n => n.Name.Equals(toFind, StringComparison.CurrentCultureIgnoreCase));

                // A node first created by a legacy path only had its raw segment as its localized
                // name, so the localized name and path are set again before the node moves to the
                // main list.
                if(toAdd != null)
                {
                    toAdd.LocalizedName = localizedPath.First();
                    toAdd.LocalizedPath = JoinCategory(LocalizedPath, toAdd.LocalizedName);

                    _legacySubcategories.Remove(toAdd);
                }
                else 
                {
                    toAdd = new CategoryTree(toFind, localizedPath.First(), this);
                }

                _subCategories.Add(toAdd);
            }

            // Both sequences advance together because LocalizeCategory maps segments one to one.
            toAdd.PlaceNewChild(path.Skip(1), localizedPath.Skip(1), child);
        }

        private void PlaceNewLegacyChild(string alias, IEnumerable<string> path, SettingDefinition child)
        {
            // Tracks versions separately so legacy placement does not affect SupportedVersions.
            LegacySupportedVersions |= child.SupportedVersions;

            //find legacy category and where it should go
            string toFind = path.FirstOrDefault();
            if (string.IsNullOrEmpty(toFind))
            {
                // The indexer overwrites, so a later setting with the same alias at the same node
                // replaces the earlier one.
                _legacySettings[alias] = child;
                return;
            }
     
            // Both lists are searched so a legacy path can pass through a category that already
            // holds real settings.
            CategoryTree toAdd = Subcategories.Concat(LegacySubcategories).SingleOrDefault(n => n.Name.Equals(toFind, StringComparison.CurrentCultureIgnoreCase));

            if (toAdd == null)
            {
                // Legacy paths are not localized, so the raw segment is used for both names.
                toAdd = new CategoryTree(toFind, toFind, this);
                _legacySubcategories.Add(toAdd);
            }

            toAdd.PlaceNewLegacyChild(alias, path.Skip(1), child);
        }

        internal static IEnumerable<string> LocalizeCategory(SettingDefinition setting, IExtensionResources resources)
        {
            IEnumerable<string> localizedPath = SplitCategory(setting.Category);

            // If no resource managers exist for the setting type's assembly, the raw segments are
            // returned unchanged.
            var mgrs = resources.ValueOrDefault(setting.SettingType.Assembly);
            if (mgrs != null)
            {
                // ToArray runs GetCategory once per segment instead of on each enumeration.
                localizedPath = localizedPath.Select(s => mgrs.GetCategory(s)).ToArray();
            }
            return localizedPath;
        }

        internal static string[] SplitCategory(string category)
        {
            // RemoveEmptyEntries drops doubled or leading separators, so "\A//B" gives ["A", "B"].
            return category.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static string JoinCategory(params string[] elements)
        {
            // Empty elements are skipped so the root's empty path adds no separator: ("", "A")
            // gives "A", and ("A", "B") gives "A\B".
            return string.Join(@"\", elements.Where(s => !string.IsNullOrEmpty(s)).ToArray());
        }

    }
}
