/*
 * Runs a copy or move from one source container to one destination container, as a template that
 * subclasses fill in for dictionaries, lists and filters. Copy resolves the destination, validates
 * it, filters the source's children by the context's wildcard and the visitor, and then, for each
 * child, removes any forced duplicate, creates the copy, deletes the original on a move, and
 * writes each created item to the pipeline. It finishes by updating the visitor's cache of visited
 * scopes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;
using Obrotro.GroupPolicy.PowerShellProvider.Resources;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal abstract class CopyHandler<TParent, TChild>
        where TParent : class
        where TChild : class
    {
        public CopyHandler(CopyContext context)
        {
            Context = context;
        }

        /// <summary>
        /// Returns true only if at least one child was created. A null destination parent ends the
        /// command through a terminating error.
        /// </summary>
        public bool Copy(TParent parent, string parentPath)
        {
            CopyDestination<TParent, TChild> dest = new CopyDestination<TParent, TChild>(Context);
            if (dest.DestinationParent == null)
            {
                ErrorInvalidDestination(parentPath, Context.DestinationPath, Context.SourcePath);
                return false;
            }

            // Subclasses may reject the whole destination; the base version accepts any.
            if (!ValidateDestination(parent, dest.DestinationParent))
            {
                return false;
            }

            //filter children to those meeting the filters.
            var matchingChildren =
                from child in GetChildren(parent)
                let name = GetChildName(parent, child)
                where Context.Pattern.IsMatch(name)
                where Context.Visitor.AcceptItem(parentPath, name)
                select child;

            bool copied = false;

            // The matches are materialized first because Create and Delete change the collections
            // being enumerated, and on a move within one container the source and destination are
            // the same collection.
            foreach (var child in matchingChildren.ToArray())
            {
                // An explicit destination name overrides each child's default name, so with
                // several matches every copy asks for that same name.
                var destName = dest.DestinationFileName ?? DefaultChildName(dest.DestinationParent, child);
                // The first child that fails validation stops the whole copy; children already
                // copied stay copied.
                if (!ValidateChild(parent, child, destName, dest.DestinationParent))
                {
                    return false;
                }

                if (CheckForDuplicates)
                {
                    // The duplicate is looked up by name with case ignored, and is only deleted
                    // when the provider's Force is set. Rejecting it without Force is left to
                    // ValidateChild.
                    var exactMatch = dest.ExactMatch
                        ?? GetChildren(dest.DestinationParent).SingleOrDefault(c => GetChildName(dest.DestinationParent, c).Equals(destName.ToString(), StringComparison.OrdinalIgnoreCase));
                    if (exactMatch != null && Context.Provider.Force)
                    {
                        Delete(dest.DestinationParent, exactMatch);
                    }
                }
                // The Create implementations are lazy iterators, so ToArray is what actually runs
                // them. It also makes the insert happen before the Delete of a move, which
                // ListCopy relies on.
                var copies = Create(child, dest.DestinationParent, destName).ToArray();
                copied = true;
                
                if (Context.Move)
                {
                    Delete(parent, child);
                }

                foreach (var copy in copies)
                {
                    // The reported path joins the destination parent path with the created item's
                    // name as the destination container sees it.
                    var toReport = Path.Combine(dest.DestinationParentPath, GetChildName(dest.DestinationParent, copy));
                    Context.Provider.WriteItemObject(ConvertToExternalForm(copy), toReport, Provider.IsContainer(toReport));
                }
            }

            if (!Context.Move)
            {
                //avoid caching this one: its doesn't contain everything.
                Context.Visitor.VisitedScopes.Remove(parentPath);
            }

            if (copied)
            {//re-get the destination instead: just in case we changed something in the copy, like the host of a scope or script.
                var scope = Context.Provider.ScopeOf(dest.DestinationParentPath);
                Context.Visitor.VisitedScopes[dest.DestinationParentPath] = scope;
            }

            return copied;
        }

        /// <summary>
        /// Subclasses that override this can refuse the destination container as a whole.
        /// </summary>
        protected virtual bool ValidateDestination(TParent source, TParent dest)
        {
            return true;
        }

        /// <summary>
        /// Returning false stops the copy; an override is expected to report its own error.
        /// </summary>
        protected virtual bool ValidateChild(TParent source, TChild child, object newName, TParent newParent)
        {
            return true;
        }

        /// <summary>
        /// The default keeps the child's name from the source container.
        /// </summary>
        protected virtual object DefaultChildName(TParent parent, TChild child)
        {
            return GetChildName(parent, child);
        }

        protected abstract IEnumerable<TChild> GetChildren(TParent parent);
        protected abstract string GetChildName(TParent parent, TChild child);
        protected abstract void Delete(TParent parent, TChild toDelete);
        protected abstract IEnumerable<TChild> Create(TChild child, TParent newParent, object newName);
        protected abstract object ConvertToExternalForm(TChild created);

        protected CopyContext Context { get; private set; }
        /// <summary>
        /// When true, Copy removes an existing child with the destination name before creating the
        /// copy, but only under Force.
        /// </summary>
        protected virtual bool CheckForDuplicates
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The message joins the source container path with the file name of the input path. The
        /// error is terminating, so the command stops.
        /// </summary>
        protected void ErrorInvalidDestination(string sourcePath, string destinationPath, string inputPath)
        {
            Context.Provider.ThrowTerminatingError(
                new ErrorRecord(
                    new ArgumentException(
                        Strings.ErrorCopyInvalidDestination(Path.Combine(sourcePath, Path.GetFileName(inputPath)), destinationPath)),
                    "ErrorInvalidDestination",
                    ErrorCategory.InvalidArgument,
                    destinationPath));
        }

        /// <summary>
        /// Written as a non-terminating error, so the pipeline goes on while the caller skips the
        /// item.
        /// </summary>
        protected void ErrorItemExists(string destinationPath)
        {
            Context.Provider.WriteError(
                new ErrorRecord(
                        new ArgumentException(Strings.ErrorCopyDestinationExists(destinationPath)),
                        "ErrorItemExists",
                        ErrorCategory.InvalidArgument,
                        destinationPath));
        }
    }
}
