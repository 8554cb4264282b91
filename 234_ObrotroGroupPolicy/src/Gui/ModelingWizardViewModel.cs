/*
 * Runs a planning-mode resultant-set-of-policy model over the farm's machine and user policy
 * documents for the chosen computer and user, and keeps the HTML it produces. The wizard binds
 * SelectedComputer and SelectedUser, which raise PropertyChanged. Run reads them together with the
 * context's documents and format, fills the result properties and then raises a single change that
 * covers all properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Principal;
using Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy;
using ScriptingLib;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// What the modeling wizard asks (the computer and the user to model) and what it finds: the
    /// resultant policies of the farm's documents for them, as HTML, and when they were made.
    /// </summary>
    public class ModelingWizardViewModel : INotifyPropertyChanged
    {
        private readonly ModelingScopeContext _context;
        private string _selectedComputer;
        private string _selectedUser;

        public ModelingWizardViewModel(ModelingScopeContext context)
        {
            _context = context;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string SelectedComputer
        {
            get { return _selectedComputer; }
            set { _selectedComputer = value; OnPropertyChanged("SelectedComputer"); }
        }

        public string SelectedUser
        {
            get { return _selectedUser; }
            set { _selectedUser = value; OnPropertyChanged("SelectedUser"); }
        }

        public string ResultNodeName { get; private set; }

        public string ModelingHtmlComputerResults { get; private set; }

        public string ModelingHtmlUserResults { get; private set; }

        public string ModelingHtmlResults { get; private set; }

        public DateTime GeneratedTime { get; private set; }

        /// <summary>
        /// Models the farm's documents for the selected computer and user.
        /// </summary>
        public void Run()
        {
            // The context's format flag picks binary or XML parsing for both documents.
            var documentType = _context.IsBinaryFormat ? GPFDocumentOptions.gpfDocumentBinary : GPFDocumentOptions.gpfDocumentXml;
            // An empty or unset name leaves that identity null instead of making an account.
            var rsopContext = new RsopContext
            {
                Format = RsopFormat.Html,
                ComputerIdentity = string.IsNullOrEmpty(SelectedComputer) ? null : new NTAccount(SelectedComputer),
                UserIdentity = string.IsNullOrEmpty(SelectedUser) ? null : new NTAccount(SelectedUser)
            };

            string computerResults;
            string userResults;
            // A missing document is passed as an empty entry list; see Entries.
            RsopEngine.GetPlanningModeRsop(
                Entries(_context.MachinePolicyDocument, documentType),
                Entries(_context.UserPolicyDocument, documentType),
                rsopContext,
                RsopFormat.Html,
                null,
                out computerResults,
                out userResults);

            ModelingHtmlComputerResults = computerResults;
            ModelingHtmlUserResults = userResults;
            // The combined result is the computer HTML followed by the user HTML, joined as plain
            // text.
            ModelingHtmlResults = computerResults + userResults;
            // For example, user U1 on computer PC1 gives "U1 on PC1"; an empty user selection
            // gives " on PC1".
            ResultNodeName = SelectedUser + " on " + SelectedComputer;
            GeneratedTime = DateTime.Now;
            // An empty property name tells bindings that every property may have changed, so all
            // the result properties refresh at once.
            OnPropertyChanged(string.Empty);
        }

        private static IEnumerable<RsopStreamEntry> Entries(Stream document, GPFDocumentOptions documentType)
        {
            // A null document gives an empty array; otherwise there is a single entry with the
            // stream and the document type.
            return document == null ? new RsopStreamEntry[0] : new[] { new RsopStreamEntry { Stream = document, DocumentType = documentType } };
        }

        private void OnPropertyChanged(string name)
        {
            // Copied to a local, so a handler removed after the null check cannot cause a call
            // through null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
