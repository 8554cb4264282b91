/*
 * Extension methods on TemplateScope and Template walk the templates drive for a ModelVisitor by
 * consuming a queue of path elements. The scope is recorded in the visitor's VisitedScopes under
 * its parent path. When the queue runs out, the current node is handed to the visitor; a recursive
 * walk then continues into every child. Otherwise the next element is matched against the children
 * through Filter, which restores the remaining path before each match. IsValidPath checks the path
 * by exact names only, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    /// <summary>
    /// Walks the templates drive: the root holds the templates by name, and each template holds
    /// its settings under "Settings".
    /// </summary>
    static internal class TemplateExtensions
    {
        #region TemplateScope

        public static void ResolvePath(this TemplateScope scope, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            visitor.VisitedScopes[parentPath] = scope;

            if (path.Count == 0)
            {
                // The scope node has no name, and the shell is shown an empty string for it.
                Utilities.Process(parentPath, string.Empty, visitor, scope, string.Empty);

                if (!visitor.Recurse)
                    return;

                // A "*" is queued so that Filter matches every template name, which walks all
                // templates below the scope.
                path.Enqueue("*");
            }

            foreach (var template in path.Filter(scope.Templates.Select(t => new KeyValuePair<string, Template>(t.Name, t))))
                template.ResolvePath(parentPath, path, visitor);
        }

        public static bool IsValidPath(this TemplateScope scope, VersionToken supportedVersions, Queue<string> path)
        {
            if (path.Count == 0)
                return true;

            // This consumes the caller's queue. The name is compared literally, so a wildcard here
            // matches only a template of that exact name.
            var name = path.Dequeue();
            var template = scope.Templates.FirstOrDefault(t => t.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));

            return template != null && template.IsValidPath(supportedVersions, path);
        }

        #endregion

        #region Template

        public static void ResolvePath(this Template template, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            var name = template.Name;
            var parent = Path.Combine(parentPath, name);

            if (path.Count == 0)
            {
                // The PSObject overload builds the shell object only when the visitor is not after
                // model objects.
                Utilities.Process(parentPath, name, visitor, template, () => ConvertToPSObject(template));

                if (!visitor.Recurse)
                    return;

                template.CategoryTree.ResolvePath(parent, path, template.Settings, visitor);
                return;
            }

            // Below a template, only the element "Settings" leads into its category tree, with
            // wildcards allowed. Any other name yields nothing.
            foreach (var item in path.Filter(new[] { new KeyValuePair<string, string>(PathElements.Settings, PathElements.Settings) }))
                template.CategoryTree.ResolvePath(parent, path, template.Settings, visitor);
        }

        public static PSObject ConvertToPSObject(this Template template)
        {
            return new PSObject
            {
                Properties =
                {
                    new PSNoteProperty("Name", template.Name),
                    new PSNoteProperty("Description", template.Description),
                    new PSNoteProperty("ReadOnly", template.ReadOnly),
                    new PSNoteProperty("ModifiedBy", template.ModifiedBy),
                    new PSNoteProperty("ModifiedOn", template.ModifiedOn),
                }
            };
        }

        #endregion
    }
}
