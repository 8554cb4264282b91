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
    /// The farm policy node of the host console: the computer or user policies of the farm's
    /// document, shown in a policy view.
    /// </summary>
    public class FarmPolicyNode
    {
        private readonly Scope _scope;

        public FarmPolicyNode(IDialogHost dialogHost, string visibleVersions, IDictionary<string, object> hostContext, HostResources hostResources,
            bool isComputer, bool isXml, Stream document, Action documentSaveAction)
        {
            _scope = PolicyScopes.Create(document, isComputer ? Phase.Computer : Phase.User, isXml, documentSaveAction);
            UserControl = new PolicyView(PolicyScopes.Present(_scope), null);
        }

        public UserControl UserControl { get; private set; }

        public void Refresh()
        {
            _scope.Refresh(true);
        }
    }
}
