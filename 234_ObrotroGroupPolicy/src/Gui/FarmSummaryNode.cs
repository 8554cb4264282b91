/*
 * Builds the console's summary node from the farm's computer and user policy documents:
 * PolicyScopes.Create makes a scope for each given stream (null when the stream is null), Present
 * drops the missing ones, and a PolicyView shows the rest. Refresh reloads every present scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.Windows;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// The summary node of the host console: the computer and the user policies of the farm;
    /// double-clicking a policy runs the host's action for its document.
    /// </summary>
    public class FarmSummaryNode
    {
        /// <summary>
        /// Holds only non-null scopes, so a document the host did not give is never refreshed.
        /// </summary>
        private readonly IEnumerable<Scope> _scopes;

        public FarmSummaryNode(IDialogHost dialogHost, string visibleVersions, IDictionary<string, object> hostContext, HostResources hostResources,
            bool isXml, Stream computerDocument, Action computerDocumentSaveAction, Action computerDoubleClickAction,
            Stream userDocument, Action userDocumentSaveAction, Action userDoubleClickAction)
        {
            var computer = PolicyScopes.Create(computerDocument, Phase.Computer, isXml, computerDocumentSaveAction);
            var user = PolicyScopes.Create(userDocument, Phase.User, isXml, userDocumentSaveAction);
            _scopes = PolicyScopes.Present(computer, user);
            // Any scope other than the computer one runs the user action; ?. skips a null action.
            UserControl = new PolicyView(_scopes, scope => (scope == computer ? computerDoubleClickAction : userDoubleClickAction)?.Invoke());
        }

        public UserControl UserControl { get; private set; }

        public void Refresh()
        {
            foreach (var scope in _scopes)
            {
                scope.Refresh(true);
            }
        }
    }
}
