/*
 * Static entry points for one shared template scope: creating templates with duplicate-name
 * handling, importing and exporting single-template files through the IGPF COM document model,
 * applying a template to a scope as a new filter set, and deleting. Collisions are looked up first
 * by localized name and then by plain name, where a plain-name match counts only for read-only
 * templates. A CollisionAction callback decides whether to stop, overwrite the existing template,
 * or derive a new name by appending a number. Creating and loading or saving documents happens
 * while locked on the resolved IGPF object.
 */
#define CODE_ANALYSIS
namespace Obrotro.GroupPolicy.DataModel.Templates
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using Obrotro.GroupPolicy.DataModel.ContainerData;
    using Obrotro.GroupPolicy.Filters;
    using Obrotro.GroupPolicy.Utilities;
    using ScriptingLib;
    using Resources = DataModel.Resources;

    public static class TemplateManager
    {
        /// <summary>
        /// The one scope returned by LoadTemplates and used for every lookup, creation and deletion
        /// here.
        /// </summary>
        private static TemplateScope _templates = new TemplateScope();

        public static TemplateScope LoadTemplates()
        {
            return _templates;
        }

        public static Template Import(string fileName, Func<Template, CollisionAction> collisionAction)
        {
            IGPFGroup group;
            string name;

            using (var disposer = new ComDisposer())
            {
                IGPFDocument doc;
                IGPF gpf = GpoModelContainer.GetContainer().Resolve<IGPF>();
                // Locks on the resolved IGPF so document work is serialized with Export; a load
                // failure is rethrown as an invalid-import-file error.
                lock (gpf)
                {
                    doc = disposer.Add(gpf.CreateDocument(GPFDocumentTarget.TemplateImportFile));
                    try
                    {
                        disposer.Add(doc.Load(Path.GetDirectoryName(fileName), Path.GetFileName(fileName), TemplateDocumentFlags));
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException(Resources.Strings.ErrorInvalidImportFile, e);
                    }
                }

                // An import file must hold exactly one group: SingleOrDefault throws for several
                // and yields null for none, which is reported as an invalid file.
                group = disposer.Unwrap<IGPFGroup>(doc.Groups).SingleOrDefault();

                if (group == null)
                {
                    throw new InvalidOperationException(Resources.Strings.ErrorInvalidImportFile);
                }

                name = group.DecodeName();

                var collision = ByLocalizedName(name) ?? ByName(name);

                if (collision != null)
                {
                    var response = collisionAction(collision);
                    switch (response)
                    {
                        case CollisionAction.Stop:
                            return null;

                        // The existing template is deleted before the import is created, so
                        // Commit's duplicate check no longer finds it.
                        case CollisionAction.Overwrite:
                            Delete(collision);
                            break;

                        case CollisionAction.CreateNewName:
                            // Takes the first number i for which '<localized name>i' is free: with
                            // Audit0 taken, i = 0 fails and i = 1 gives Audit1. The range holds
                            // one more number than there are templates, so one of them is always
                            // free.
                            var baseName = collision.LocalizedName;
                            name = baseName + Enumerable.Range(0, _templates.Templates.Count + 1).First(
                                        i => ByLocalizedName(collision.LocalizedName + i) == null);
                                                 
                            break;
                    }
                }

                // The group is loaded without keeping its COM object, since the temporary document
                // is released on return; the chosen name replaces the decoded one, Commit adds the
                // template to the scope, and the scope is saved.
                var template = _templates.Create(group.GetPhase());
                template.LoadDocument(group, false);
                template.Name = name;
                template.Commit();
                _templates.Save();

                return template;
            } 
        }

        public static void Export(string fileName, Template template)
        {
            using (var disposer = new ComDisposer())
            {
                IGPF gpf = GpoModelContainer.GetContainer().Resolve<IGPF>();
                lock (gpf)
                {
                    var doc = disposer.Add(gpf.CreateDocument(GPFDocumentTarget.TemplateImportFile));
                    // Writes into a fresh document without keeping COM objects, so the template's
                    // own group is left untouched.
                    template.SaveDocument(doc, false);

                    // The file is saved even when validation fails; the failure is raised only
                    // after writing.
                    bool result = disposer.Add(doc.Validate()).Dump("Save::Validate");
                    disposer.Add(doc.Save(Path.GetDirectoryName(fileName), Path.GetFileName(fileName), TemplateDocumentFlags));
                    if (!result)
                    {
                        throw new InvalidOperationException("Validation failed");
                    }
                }
            }
        }

        public static Template Create(string name, Phase phase)
        {
            // Rejects a name taken by any localized name or by a read-only template's plain name;
            // Commit is not called here.
            if (ByLocalizedName(name) != null || 
                ByName(name) != null)
            {
                throw new InvalidOperationException(Resources.Strings.DuplicateName(name));
            }

            var template = _templates.Create(phase);
            template.Name = name;
            return template;
        }

        public static Template Create(string name, FilterSetBase filterSet)
        {
            return Create(name, filterSet, null);
        }

        public static Template Create(string name, FilterSetBase filterSet, Func<Template, CollisionAction> collisionAction)
        {
            // Without a callback a collision throws; CreateNewName appends the first free number
            // to the requested name, checked only against localized names.
            var collision = ByLocalizedName(name) ?? ByName(name);

            if (collision != null)
            {
                if (collisionAction == null)
                {
                    throw new InvalidOperationException(Resources.Strings.DuplicateName(name));
                }

                var response = collisionAction(collision);
                switch (response)
                {
                    case CollisionAction.Stop:
                        return null;

                    case CollisionAction.Overwrite:
                        Delete(collision);
                        break;

                    case CollisionAction.CreateNewName:
                        name = name + Enumerable.Range(0, _templates.Templates.Count + 1).First(
                                    i => ByLocalizedName(name + i) == null);

                        break;
                }

            }

            // The new template takes the source's phase and copies its content under the final
            // name; it is returned without Commit.
            var template = _templates.Create(filterSet.Phase);
            template.CopyFrom(filterSet, name);
            return template;
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static FilterSet Apply(string name, Template template, Scope scope)
        {
            // A template can only be applied to a scope of the same phase, and the new name must
            // be unique among the scope's filter sets ignoring case.
            if (scope.Phase != template.Phase)
            {
                throw new ArgumentException(Obrotro.GroupPolicy.DataModel.Resources.Strings.ErrorInvalidPhase, "scope");
            }

            var collision = scope.FilterSets.FirstOrDefault(fs => fs.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (collision != null)
            {
                throw new InvalidOperationException(Obrotro.GroupPolicy.DataModel.Resources.Strings.DuplicateName(name));
            }

            var filterset = scope.CreateFilterSet();
            filterset.CopyFrom(template, name);
            filterset.Priority = int.MaxValue;

            return filterset;
        }
        public static void Delete(params Template[] templates)
        {
            _templates.Delete(templates);
        }
        #region Private methods

        /// <summary>
        /// The same flags are passed to Load in Import and to Save in Export.
        /// </summary>
        internal static int TemplateDocumentFlags
        {
            get
            {
                return 66080;
            }
        }

        private static Template ByLocalizedName(string name)
        {
            return _templates.Templates.FirstOrDefault(t => t.LocalizedName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static Template ByName(string name)
        {
            var template = _templates.Templates.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            // Plain-name matches count only for read-only templates; editable ones are found
            // through their localized name, which the Name setter keeps in step unless it was
            // changed on its own.
            return (template != null && template.ReadOnly) ? template : null;
        }

        #endregion
    }
}
