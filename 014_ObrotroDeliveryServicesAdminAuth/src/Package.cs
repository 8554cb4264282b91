/*
 * Describes one installable feature package. It records its class ID, name, location, version and
 * installation state, plus three sources of dependency IDs. Dependencies merges these into one
 * list for the dependency walks.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class Package
    {
        public string FeatureClassId { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Version { get; set; }
        public bool IsClassInstalled { get; set; }
        public string ParentFeatureClassId { get; set; }
        
        public IList<string> DirectDependencies { get; set; }
        public IList<string> IndirectDependencies { get; set; }

        public IList<string> Dependencies
        {
            get
            {
                // Each call returns a new list, so changing the result does not affect the
                // package.
                List<string> dependencies = new List<string>();

                // The order is parent, then direct, then indirect. Parent "P", direct ["D1"] and
                // indirect ["I1"] give ["P", "D1", "I1"]. Duplicates across the sources are kept.
                if (!string.IsNullOrEmpty(ParentFeatureClassId))
                {
                    dependencies.Add(ParentFeatureClassId);
                }
                if (DirectDependencies != null && DirectDependencies.Count > 0)
                {
                    dependencies.AddRange(DirectDependencies);
                }
                if (IndirectDependencies != null && IndirectDependencies.Count > 0)
                {
                    dependencies.AddRange(IndirectDependencies);
                }

                return dependencies;
            }
        }                
    }
}
