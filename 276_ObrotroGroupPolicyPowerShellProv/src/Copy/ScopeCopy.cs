using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    /// <summary>
    /// Handles copying filter sets to scopes and templates
    /// </summary>
    internal class ScopeCopy : CopyHandler<IScope, FilterSetBase>
    {
        /// <summary>
        /// Set once the user answers "Yes to All" at a prompt. After that, every later uninstalled
        /// setting in this copy operation is accepted without asking again.
        /// </summary>
        private bool _yesToAll;
        /// <summary>
        /// Set once the user answers "No to All" at a prompt. After that, every later child that
        /// has an uninstalled setting is refused without asking again.
        /// </summary>
        private bool _noToAll;

        /// <summary>
        /// Constructs a new ScopeCopy
        /// </summary>
        public ScopeCopy(CopyContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Duplicates are not rejected by the base handler. ValidateChild instead removes a
        /// same-named filter set or template when -Force is given.
        /// </summary>
        protected override bool CheckForDuplicates
        {
            get { return false; }
        }

        /// <summary>
        /// Ensures that the destination is a valid object.
        /// Verifies that scope objects have the same phase.
        /// Templates can be created from any scope.
        /// </summary>
        protected override bool ValidateDestination(IScope source, IScope dest)
        {
            // Templates can be created from any scope
            if (source is TemplateScope || dest is TemplateScope)
            {
                // A template has no phase, so no phase check applies when either side is a
                // template.
                return true;
            }

            // Verify that the phase of the GPOs are equal
            Scope sourceScope = (Scope)source;
            // Both casts assume that every IScope other than TemplateScope is a Scope. Any other
            // implementation throws InvalidCastException here.
            Scope destScope = (Scope)dest;
            if (sourceScope.Phase != destScope.Phase)
            {
                // The error is written rather than thrown, so the copy of this destination is
                // skipped and the pipeline keeps running.
                Context.Provider.WriteError(new System.Management.Automation.ErrorRecord(
                    new System.ArgumentException(Resources.Strings.ErrorCopyInvalidPhase(
                        PathElements.PhaseToElement[sourceScope.Phase],
                        PathElements.PhaseToElement[destScope.Phase])),
                    "InvalidPhase",
                    System.Management.Automation.ErrorCategory.InvalidArgument,
                    Context.DestinationPath));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Before creating the child:
        /// - Deletes the child being created if -Force was used
        /// - Ensures that the user wants to copy uninstalled settings over
        /// </summary>
        protected override bool ValidateChild(IScope source, FilterSetBase child, object newName, IScope newParent)
        {
            // The "Unfiltered" filter set is left out of the collision check because Create
            // updates it in place instead of creating a new one.
            Scope parent = newParent as Scope;
            // The name comparison ignores case, so "unfiltered" and "UNFILTERED" both count as the
            // unfiltered set.
            if ((parent != null) && !"Unfiltered".Equals(newName.ToString(), System.StringComparison.OrdinalIgnoreCase))
            {
                // Check for and remove name collisions
                FilterSet collision = parent.FilterSets.SingleOrDefault(c => c.Name.Equals(newName.ToString(), System.StringComparison.OrdinalIgnoreCase));
                // Without -Force, a collision is left alone here and the outcome depends on what
                // the create step does with a duplicate name.
                if ((collision != null) && (bool)Context.Provider.Force)
                {
                    // If -Force was used, then the existing filter set will be removed
                    parent.DeleteFilterSet(collision);
                }
            }

            TemplateScope tParent = newParent as TemplateScope;
            if (tParent != null)
            {
                // Check for and remove name collisions
                Template collision = tParent.Templates.SingleOrDefault(c => c.Name.Equals(newName.ToString(), System.StringComparison.OrdinalIgnoreCase));
                if ((collision != null) && (bool)Context.Provider.Force)
                {
                    // If -Force was used, then the existing template will be removed
                    TemplateManager.Delete(collision);
                }
            }

            // For uninstalled settings, prompt the user or use the shouldProcess logic
            if (!(bool)Context.Provider.Force)
            {
                // Now, check to see if there's any uninstalled settings and warn the user or fail
                var uninstalledSettings = child.Settings.Keys.Where(s => !s.InstalledSettingType);
                // The user is prompted once for each uninstalled setting. Any refusal stops the
                // whole child from being copied.
                foreach (SettingDefinition newUninstalledSetting in uninstalledSettings)
                {
                    // This is checked inside the loop because ShouldContinue can set the flags
                    // through its ref parameters during an earlier iteration.
                    if (_yesToAll)
                    {
                        return true;
                    }
                    if (_noToAll)
                    {
                        return false;
                    }
                    // The _yesToAll and _noToAll flags live on this handler instance, so an answer
                    // carries over to the remaining children of the same copy.
                    if (!Context.Provider.ShouldContinue(
                        Resources.Strings.CopyUninstalledSetting(newUninstalledSetting.Name),
                        Context.Visitor.ShouldProcessAction,
                        ref _yesToAll,
                        ref _noToAll))
                    {
                        return false;
                    }
                }
            }

            // A child with no uninstalled settings always passes this check.
            return true;
        }

        /// <summary>
        /// Returns a filter set enumeration for the given parent
        /// </summary>
        protected override IEnumerable<FilterSetBase> GetChildren(IScope parent)
        {
            Scope parentScope = parent as Scope;
            if (parentScope == null)
            {
                // A parent that is not a Scope is assumed to be a TemplateScope, so its templates
                // are returned as the children.
                return ((TemplateScope)parent).Templates.Cast<FilterSetBase>();
            }
            return parentScope.FilterSets.Cast<FilterSetBase>();
        }

        /// <summary>
        /// Returns the name of the filter set
        /// </summary>
        protected override string GetChildName(IScope parent, FilterSetBase child)
        {
            return child.Name;
        }

        /// <summary>
        /// Removes the given filter set from the scope
        /// </summary>
        protected override void Delete(IScope parent, FilterSetBase toDelete)
        {
            Scope parentScope = parent as Scope;
            if (parentScope != null)
            {
                parentScope.DeleteFilterSet((FilterSet)toDelete);
            }
            else
            {
                TemplateManager.Delete((Template)toDelete);
            }
        }

        /// <summary>
        /// Creates a filter set in the new scope and copies settings from the original child
        /// </summary>
        protected override IEnumerable<FilterSetBase> Create(FilterSetBase child, IScope newParent, object newName)
        {
            Scope sParent = newParent as Scope;
            if (sParent == null)
            {
                // Names are passed on as strings. Overload resolution then picks the template or
                // the scope version of Create.
                return Create(child, (TemplateScope)newParent, newName.ToString());
            }
            return Create(child, sParent, newName.ToString());
        }

        /// <summary>
        /// Creates a new filter set in a scope
        /// </summary>
        private IEnumerable<FilterSetBase> Create(FilterSetBase child, Scope newParent, string newName)
        {
            // If we're copying the unfiltered filter set to the unfiltered filter set, just do a CopyFrom to update the settings
            if (child.IsUnfiltered && "Unfiltered".Equals(newName, System.StringComparison.OrdinalIgnoreCase))
            {
                // Every scope is expected to hold exactly one unfiltered set. Single throws if
                // there are none or several.
                FilterSet unfilteredExisting = newParent.FilterSets.Single(fs => fs.IsUnfiltered);
                // The existing unfiltered set is overwritten in place, so no second unfiltered set
                // is ever created.
                unfilteredExisting.CopyFrom(child);
                yield return unfilteredExisting;
            }
            else
            {
                FilterSet newfs = newParent.CreateFilterSet();
                newfs.CopyFrom(child, newName);
                // The new filter set is given the priority one past the current count, which
                // places it last. For example, with 3 sets it receives priority 4. This assumes
                // FilterSets still excludes the uncommitted set at this point.
                newfs.Priority = newParent.FilterSets.Count + 1; // Use property instead of ChangePriority right now to make this operation faster
                // Commit must run before the lookup, otherwise the new set may not yet appear in
                // FilterSets.
                newfs.Commit();
                // The set is fetched again from the scope so that the caller gets the committed
                // instance. This uses a case-sensitive match, unlike the collision check above.
                FilterSet rtn = newParent.FilterSets.Single(fs => fs.Name == newName);
                yield return rtn;
            }
        }

        /// <summary>
        /// Creates a new template
        /// </summary>
        private IEnumerable<FilterSetBase> Create(FilterSetBase child, TemplateScope newParent, string newName)
        {
            Template rtn = TemplateManager.Create(newName, child);
            // Templates are committed immediately and are not held back for a later scope Save.
            rtn.Commit();
            yield return rtn;
        }

        /// <summary>
        /// Converts a filter set to a PSObject representation of that object
        /// </summary>
        protected override object ConvertToExternalForm(FilterSetBase created)
        {
            // Anything that is not a Template is assumed to be a FilterSet.
            Template t = created as Template;
            if (t == null)
            {
                return ((FilterSet)created).ConvertToPSObject();
            }
            return t.ConvertToPSObject();
        }
    }
}
