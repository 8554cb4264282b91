/*
 * Builds a category tree for each requested phase from the container's setting definitions and
 * caches it, so later requests for that phase return the same tree.
 */
namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.GroupPolicy.Filters;

    using Microsoft.Practices.Unity;

    internal class CategoryTrees
    {
        private readonly IUnityContainer _container;

        private readonly Dictionary<Phase, CategoryTree> _cache = new Dictionary<Phase, CategoryTree>();

        public CategoryTrees(IUnityContainer container)
        {
            _container = container;
        }

        public CategoryTree GetTree(Phase phase)
        {
            var tree = _cache.ValueOrDefault(phase);
            if (tree == null)
            {
                tree = new CategoryTree(_container);
                var defs = _container.Resolve<SettingDefinitions>();
                // A definition is placed when its phase shares any bit with the requested phase,
                // e.g. asking for bits 1|2 includes a definition marked 2.
                foreach (var d in defs.Where(d => !(d.Phase & phase).Equals(default(Phase))))
                {
                    tree.PlaceNewChild(d);
                }

                // Keyed by the exact phase value, so a combined phase gets its own tree.
                _cache[phase] = tree;
            }

            return tree;
        }
    }
}
