/*
 * Builds Group Policy editing and modeling UI pieces for a host that passes all inputs in a single
 * string-keyed dictionary and reads the outputs back from that same dictionary once the call
 * returns. Each public method reads its own set of keys, casts them to the expected types and
 * builds a node, view or wizard, or transforms a logging report. It then writes back results such
 * as "userControl", "refreshAction", "window", a set of value getters, or "result".
 * CreateDialogHost turns whatever owner object the host supplies into a dialog host, and the two
 * static empty dictionaries are the shared fallbacks for an absent context or resource map.
 */
namespace Obrotro.GroupPolicy
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy;
    using Obrotro.GroupPolicy.Gui;
    using Obrotro.GroupPolicy.Gui.Views;
    using Obrotro.Windows;
    using Microsoft.ManagementConsole.Advanced;
    using Microsoft.Practices.Unity;

    public sealed class VersionIndependentEntryPoints
    {
        /// <summary>
        /// Shared by every call on every instance, these stand in whenever the host passes null for
        /// "hostContext" or "hostResources", so the constructors downstream never receive a null
        /// map.
        /// </summary>
        private static readonly IDictionary<string, object> EmptyHostContext = new Dictionary<string, object>();
        private static readonly IDictionary<string, object> EmptyHostResources = new Dictionary<string, object>();

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void CreateFarmPolicyView(IDictionary<string, object> parameters)
        {
            // The dictionary carries both inputs and outputs, so without it there is nowhere to
            // read from or return results to.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // The proxy version is only traced. A value of another type throws
            // InvalidCastException, while null is accepted and the trace line simply ends after
            // the equals sign.
            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("CreateFarmPolicyView: Proxy Version = " + proxyVersion);

            // The owner object is turned into a dialog host before anything else is read, so an
            // unsupported owner type fails early with NotSupportedException.
            IDialogHost dialogHost = CreateDialogHost(parameters["dialogHostSource"]);
            string visibleVersions = (string)parameters["visibleVersions"];
            // The fallback applies whenever the entry holds null. A non-null value that is not an
            // IDictionary<string, object> still throws InvalidCastException.
            IDictionary<string, object> hostContext = (IDictionary<string, object>)parameters["hostContext"] ?? EmptyHostContext;
            IDictionary<string, object> hostResources = (IDictionary<string, object>)parameters["hostResources"] ?? EmptyHostResources;
            string scope = (string)parameters["scope"];
            string documentFormat = (string)parameters["documentFormat"];
            Stream document = (Stream)parameters["document"];
            Action documentSaveAction = (Action)parameters["documentSaveAction"];

            // Both flags use exact, case-sensitive string comparison. For example, scope
            // "computer" or null yields false, and only "Xml" selects the XML document format;
            // anything else, including null, is passed as false.
            FarmPolicyNode node = new FarmPolicyNode(
                dialogHost, 
                visibleVersions, 
                hostContext, 
                new HostResources(hostResources), 
                scope == "Computer",
                documentFormat == "Xml",
                document,
                documentSaveAction);

            // The caller picks the control up from this key after the method returns; nothing is
            // returned directly.
            parameters["userControl"] = node.UserControl;
            // The delegate is bound to this node instance, so invoking it later refreshes the same
            // node that supplied the control, and holding it keeps that node alive.
            parameters["refreshAction"] = new Action(node.Refresh);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void CreateFarmPolicyTemplateView(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("CreateFarmPolicyTemplateView: Proxy Version = " + proxyVersion);

            IDialogHost dialogHost = CreateDialogHost(parameters["dialogHostSource"]);
            string visibleVersions = (string)parameters["visibleVersions"];
            IDictionary<string, object> hostContext = (IDictionary<string, object>)parameters["hostContext"] ?? EmptyHostContext;
            IDictionary<string, object> hostResources = (IDictionary<string, object>)parameters["hostResources"] ?? EmptyHostResources;
            // Computer and user policy are handled as two separate documents, each with its own
            // save callback, unlike the single scoped document in CreateFarmPolicyView.
            string documentFormat = (string)parameters["documentFormat"];
            Stream computerDocument = (Stream)parameters["computerDocument"];
            Action computerDocumentSaveAction = (Action)parameters["computerDocumentSaveAction"];
            Stream userDocument = (Stream)parameters["userDocument"];
            Action userDocumentSaveAction = (Action)parameters["userDocumentSaveAction"];

            FarmPolicyTemplateNode node = new FarmPolicyTemplateNode(
                dialogHost,
                visibleVersions,
                hostContext,
                new HostResources(hostResources),
                documentFormat == "Xml",
                computerDocument,
                computerDocumentSaveAction,
                userDocument,
                userDocumentSaveAction);

            parameters["userControl"] = node.UserControl;
            parameters["refreshAction"] = new Action(node.Refresh);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void CreateFarmSummaryView(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("CreateFarmSummaryView: Proxy Version = " + proxyVersion);

            IDialogHost dialogHost = CreateDialogHost(parameters["dialogHostSource"]);
            string visibleVersions = (string)parameters["visibleVersions"];
            IDictionary<string, object> hostContext = (IDictionary<string, object>)parameters["hostContext"] ?? EmptyHostContext;
            IDictionary<string, object> hostResources = (IDictionary<string, object>)parameters["hostResources"] ?? EmptyHostResources;
            string documentFormat = (string)parameters["documentFormat"];
            Stream computerDocument = (Stream)parameters["computerDocument"];
            Action computerDocumentSaveAction = (Action)parameters["computerDocumentSaveAction"];
            // Each half of the summary gets its own double-click callback, paired with the
            // matching document and save action.
            Action computerDoubleClickAction = (Action)parameters["computerDoubleClickAction"];
            Stream userDocument = (Stream)parameters["userDocument"];
            Action userDocumentSaveAction = (Action)parameters["userDocumentSaveAction"];
            Action userDoubleClickAction = (Action)parameters["userDoubleClickAction"];

            FarmSummaryNode node = new FarmSummaryNode(
                dialogHost,
                visibleVersions,
                hostContext,
                new HostResources(hostResources), 
                documentFormat == "Xml",
                computerDocument,
                computerDocumentSaveAction,
                computerDoubleClickAction,
                userDocument,
                userDocumentSaveAction,
                userDoubleClickAction);

            parameters["userControl"] = node.UserControl;
            parameters["refreshAction"] = new Action(node.Refresh);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void CreateModelingResultsView(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("CreateModelingResultsView: Proxy Version = " + proxyVersion);

            // Modeling result views need neither a dialog host nor a host context, and they
            // publish no refresh action, only the control.
            IDictionary<string, object> hostResources = (IDictionary<string, object>)parameters["hostResources"] ?? EmptyHostResources;
            string results = (string)parameters["results"];
            GpmcModelingResultsView view = new GpmcModelingResultsView(new HostResources(hostResources), results);

            parameters["userControl"] = view;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void CreateModelingSplitResultsView(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("CreateModelingSplitResultsView: Proxy Version = " + proxyVersion);

            IDictionary<string, object> hostResources = (IDictionary<string, object>)parameters["hostResources"] ?? EmptyHostResources;
            // Unlike CreateModelingResultsView, which takes one combined results string, this
            // takes computer and user results separately for a split display.
            string computerResults = (string)parameters["computerResults"];
            string userResults = (string)parameters["userResults"];
            GpmcModelingSplitResultsView view = new GpmcModelingSplitResultsView(new HostResources(hostResources), computerResults, userResults);

            parameters["userControl"] = view;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void CreateModelingWizard(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("CreateModelingWizard: Proxy Version = " + proxyVersion);

            IDictionary<string, object> hostContext = (IDictionary<string, object>)parameters["hostContext"] ?? EmptyHostContext;
            IDictionary<string, object> hostResources = (IDictionary<string, object>)parameters["hostResources"] ?? EmptyHostResources;
            string documentFormat = (string)parameters["documentFormat"];
            Stream computerDocument = (Stream)parameters["computerDocument"];
            Stream userDocument = (Stream)parameters["userDocument"];

            // A fresh container is created per call, so every wizard is built with its own
            // registrations and nothing is shared between wizards.
            UnityContainer container = new UnityContainer();
            // The context map is registered under the name "hostContext", whereas HostResources
            // and ModelingScopeContext are registered without a name by their own types.
            container.RegisterInstance<IDictionary<string, object>>("hostContext", hostContext);
            container.RegisterInstance(new HostResources(hostResources));

            // The test here is for "Binary", not "Xml" as in the view methods. Any other value,
            // including null, therefore means a non-binary format, so the same unknown string is
            // treated oppositely in the two places.
            ModelingScopeContext context = new ModelingScopeContext() { IsBinaryFormat = documentFormat == "Binary", MachinePolicyDocument = computerDocument, UserPolicyDocument = userDocument };
            container.RegisterInstance(context);
            
            // Resolving through the container lets the wizard receive the three registered
            // instances through its constructor, rather than building it by hand.
            ModelingWizard wizard = container.Resolve<ModelingWizard>();
            // The wizard object itself is returned, so the host decides how and when to show it.
            parameters["window"] = wizard;

            // These getters close over the wizard and read its view model only when invoked. A
            // host that calls them before the wizard has finished sees whatever the view model
            // holds at that moment, not final results.
            parameters["nameFunc"] = new Func<string>(() => wizard.ViewModel.ResultNodeName);
            parameters["computerFunc"] = new Func<string>(() => wizard.ViewModel.SelectedComputer);
            parameters["userFunc"] = new Func<string>(() => wizard.ViewModel.SelectedUser);
            parameters["computerResultsFunc"] = new Func<string>(() => wizard.ViewModel.ModelingHtmlComputerResults);
            parameters["userResultsFunc"] = new Func<string>(() => wizard.ViewModel.ModelingHtmlUserResults);
            parameters["resultsFunc"] = new Func<string>(() => wizard.ViewModel.ModelingHtmlResults);
            // Despite the key name, "time" holds a Func<DateTime> rather than a DateTime, so the
            // caller must invoke it.
            parameters["time"] = new Func<DateTime>(() => wizard.ViewModel.GeneratedTime);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is an instance method to allow future use of dynamic.")]
        public void TransformLoggingRsop(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Version proxyVersion = (Version)parameters["proxyVersion"];
            Trace.WriteLine("TransformLoggingRsop: Proxy Version = " + proxyVersion);

            Stream stream = (Stream)parameters["stream"];
            // The boxed value must unbox to RsopFormat. A null entry throws
            // NullReferenceException, and a value of an unrelated type throws
            // InvalidCastException.
            RsopFormat format = (RsopFormat)parameters["format"];
            // The entire transformation is delegated to the engine, and its string output is
            // handed back under "result".
            string result = RsopEngine.TransformLoggingReport(stream, format);

            parameters["result"] = result;
        }

        private static IDialogHost CreateDialogHost(object source)
        {
            // A null source fails here with NullReferenceException before any type test runs.
            Type sourceType = source.GetType();

            // The checks run from most specific host to most general, and the first match wins. An
            // MMC console is detected before the WPF and WinForms cases.
            if (typeof(Microsoft.ManagementConsole.Advanced.Console).IsAssignableFrom(sourceType))
            {
                return new MmcDialogHost((Microsoft.ManagementConsole.Advanced.Console)source);
            }
            else if (typeof(System.Windows.Media.Visual).IsAssignableFrom(sourceType))
            {
                // A WPF visual, such as a window or control, becomes the owner through the
                // Visual-based DefaultDialogHost constructor.
                return new DefaultDialogHost((System.Windows.Media.Visual)source);
            }
            else if (typeof(IWin32Window).IsAssignableFrom(sourceType))
            {
                // A WinForms Form or Control implements IWin32Window and so lands here.
                return new DefaultDialogHost((IWin32Window)source);
            }
            else
            {
                // Any other owner type is rejected, and because the public methods call this
                // first, their construction is aborted.
                throw new NotSupportedException();
            }
        }
    }
}
