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
    /// The policy template node of the host console: the computer and the user policies of the
    /// farm, each document saved on its own.
    /// </summary>
    public class FarmPolicyTemplateNode
    {
        private readonly IEnumerable<Scope> _scopes;

        public FarmPolicyTemplateNode(IDialogHost dialogHost, string visibleVersions, IDictionary<string, object> hostContext, HostResources hostResources,
            bool isXml, Stream computerDocument, Action computerDocumentSaveAction, Stream userDocument, Action userDocumentSaveAction)
        {
            _scopes = PolicyScopes.Present(
                PolicyScopes.Create(computerDocument, Phase.Computer, isXml, computerDocumentSaveAction),
                PolicyScopes.Create(userDocument, Phase.User, isXml, userDocumentSaveAction));
            UserControl = new PolicyView(_scopes, null);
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
