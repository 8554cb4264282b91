/*
 * Top of the path walk: resolves a path against the model's scopes, then descends into each
 * scope's filter sets. It uses a single template scope when one is present, and otherwise the
 * regular scopes keyed by phase name. The ResolvePath overloads chain downward, sharing one queue
 * of remaining path elements and one visitor. The top call reports completion through
 * visitor.Finished, and IsValidPath follows the same route without a visitor.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.GroupPolicy.Utilities.Diagnostics;
namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    static internal class ScopeExtensions
    {
        #region ModelPath

        internal static void ResolvePath(this IEnumerable<IScope> model, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            try
            {
                if (model.OfType<TemplateScope>().SingleOrDefault() is TemplateScope scope)
                    scope.ResolvePath(parentPath, path, visitor);
                else
                    model.OfType<Scope>().ResolvePath(parentPath, path, visitor);

                // Finished runs only when the walk returns normally. A UserBreakException ends the
                // walk without calling it and is not passed on.
                visitor.Finished();
            }
            catch (UserBreakException)
            {
            }
        }

        internal static void ResolvePath(this IEnumerable<Scope> model, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            string name = string.Empty;
            string parent = parentPath;
            if (path.Count == 0)
            {
                // With no elements left, the scope list itself is emitted under an empty name.
                // When recursing, each scope is then resolved with that empty name as its parent
                // path.
                Utilities.Process(parent, name, visitor, model, string.Empty);

                if (visitor.Recurse)
                    foreach (Scope s in model)
                        s.ResolvePath(name, path, visitor);
            }
            else
            {
                // Scopes are matched by the path element mapped from their phase through
                // PathElements.PhaseToElement.
                var items = path.Filter(model.Select(s => new KeyValuePair<string, Scope>(PathElements.PhaseToElement[s.Phase], s)));

                foreach (var s in items)
                    s.ResolvePath(parent, path, visitor);
            }
        }

        public static void ResolvePath(this Scope scope, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            // In a writable walk with write-back on, the scope is refreshed before it is read.
            if (!visitor.ReadOnly && visitor.AutoWriteBack)
                scope.Refresh(false);

            var name = PathElements.PhaseToElement[scope.Phase];
            var parent = Path.Combine(parentPath, name);

            // Each resolved scope is recorded by its full path in VisitedScopes, and a later visit
            // to the same path replaces the entry.
            visitor.VisitedScopes[parent] = scope;

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, name, visitor, scope, name);

                if (!visitor.Recurse)
                    return;

                path.Enqueue("*");
            }

            foreach (var filterSet in path.Filter(scope.FilterSets.Select(fs => new KeyValuePair<string, FilterSet>(fs.Name, fs))))
                filterSet.ResolvePath(parent, path, visitor);
        }

        #endregion

        #region IsValidModelPath

        internal static bool IsValidPath(this IEnumerable<IScope> model, VersionToken supportedVersions, Queue<string> path)
        {
            if (model.OfType<TemplateScope>().SingleOrDefault() is TemplateScope scope)
            {
                {
                    return scope.IsValidPath(supportedVersions, path);
                }
            }

            return model.OfType<Scope>().IsValidPath(supportedVersions, path);
        }

        public static bool IsValidPath(this IEnumerable<Scope> model, VersionToken supportedVersions, Queue<string> path)
        {
            if (path.Count == 0)
                return true;

            try
            {
                // PhaseOf looks the element up in PathElements.ElementToPhase. An unknown name
                // raises KeyNotFoundException there, which is turned into false below.
                var toFind = PhaseOf(path.Dequeue());
                Scope scope = model.SingleOrDefault(s => s.Phase == toFind);

                return scope != null && scope.IsValidPath(supportedVersions, path);
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }

        public static bool IsValidPath(this Scope scope, VersionToken supportedVersions, Queue<string> path)
        {
            if (path.Count == 0)
                return true;

            var name = path.Dequeue();

            // A filter set name must be non-empty and free of characters that are invalid in file
            // names. The rest of the path is then checked against the scope's first filter set,
            // whatever name was given.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                return false;

            return scope.FilterSets[0].IsValidPath(supportedVersions, path);
        }

        #endregion

        #region ScopeType Conversion

        public static Phase PhaseOf(string path)
        {
            // Only the second part of the split path names the phase.
            var split = DriveInfo.SplitPath(path);

            return PathElements.ElementToPhase[split[1]];
        }

        #endregion
    }
}
