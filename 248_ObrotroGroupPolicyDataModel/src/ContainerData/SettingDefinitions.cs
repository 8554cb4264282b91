/*
 * Builds a read-only list of setting definitions from the loaded schemas. There is one entry per
 * administrator setting type, in schema order and then type order, and each entry is given the
 * container.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    internal class SettingDefinitions
        : ReadOnlyCollection<SettingDefinition>
    {
        public SettingDefinitions(IUnityContainer container, IEnumerable<IGPFSchema> schemas)
            : base(LoadTypes(container, schemas))
        {
        }

        private static IList<SettingDefinition> LoadTypes(IUnityContainer container, IEnumerable<IGPFSchema> schemas)
        {
            var adminDefs
                = from s in schemas
                  from t in s.AdministratorSettingTypes.Cast<IGPFObjectType>()
                  select t;

            // ToList runs the query once, so the list is fixed when the collection is constructed.
            return (from def in adminDefs
                    select new SettingDefinition(container, def)).ToList();
        }
    }
}
