using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// The policies of a farm document, or of its computer and user documents: one scope per
    /// document that the host gives, each saved through the host's own save action.
    /// </summary>
    internal static class PolicyScopes
    {
        public static Scope Create(Stream document, Phase phase, bool isXml, Action saveAction)
        {
            return document == null ? null : new Scope(document, phase, isXml, saveAction);
        }

        public static IEnumerable<Scope> Present(params Scope[] scopes)
        {
            return scopes.Where(s => s != null).ToArray();
        }
    }
}
