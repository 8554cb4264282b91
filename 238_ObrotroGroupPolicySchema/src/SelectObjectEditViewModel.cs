/*
 * Backs an editor that fills a pick list by running a PowerShell script taken from metadata. The
 * constructor reads the data object, the host's version tokens and the metadata, and may start the
 * script at once. Before a SelectObjectPowerShellHost runs the script, its {id} and {computerName}
 * placeholders are filled with escaped values. When the host finishes, its items replace the list;
 * the ChangeServer command can instead fill the list from a server dialog. Property changes are
 * raised for binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.Windows;
using Obrotro.Windows.Input;
using Microsoft.Practices.Unity;

namespace Obrotro.GroupPolicy.Schema
{
    public sealed class SelectObjectEditViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Order matters: the data object must be read before Value is used, and Script and
        /// ComputerName must be set before RunScript, since PrepareScriptForExecution reads all
        /// three.
        /// </summary>
        public SelectObjectEditViewModel(IDictionary<string, string> metadata, object dataObject, IDictionary<Type, IDictionary> stringTables, [Dependency("VisibleVersions")] string visibleVersions, IDialogHost dialogHost, [Dependency("HostContext")] IDictionary<string, object> hostContext)
        {
            InitializeDataObjectProperties(dataObject);
            InitializeHostProperties(visibleVersions);
            InitializeMetadataProperties(metadata);

            ComputerName = null;
            // A farmDiscoveryServer entry in the host context overrides the default; a non-string
            // entry leaves ComputerName null, which later becomes "." in the script.
            if (hostContext != null && hostContext.ContainsKey("farmDiscoveryServer"))
            {
                ComputerName = hostContext["farmDiscoveryServer"] as string;
            }

            DialogHost = dialogHost;
            ChangeServer = new RelayCommand(o =>
            {
                // The dialog gets the raw Script, not the placeholder-filled one, and its items
                // replace the list only when ShowDialog returns true, so a cancelled dialog keeps
                // the current list.
                var subDialog = new SelectObjectSpecifyServer(Script);
                if (dialogHost.ShowDialog(subDialog))
                {
                    Items = subDialog.Items;
                }
            });

            if (InitializeListOnStart)
            {
                RunScript();
            }
        }

        private void InitializeDataObjectProperties(object dataObject)
        {
            DataObject = dataObject;
            // The data object must expose a property named Value; the Value accessors read and
            // write it through this reflected PropertyInfo and fail without it.
            ValueProperty = DataObject.GetType().GetProperty("Value");
        }

        private void InitializeMetadataProperties(IDictionary<string, string> metadata)
        {
            // SelectObjectEditList is required; indexing a missing key throws
            // KeyNotFoundException.
            Script = metadata["SelectObjectEditList"];
            // The list holds a single null entry until a script run or the dialog supplies items.
            Items = new ObservableCollection<object>() { null };

            if (metadata.ContainsKey("SelectObjectEditMode"))
            {
                Mode = (SelectObjectViewMode)Enum.Parse(typeof(SelectObjectViewMode), metadata["SelectObjectEditMode"]);
            }
            else
            {
                Mode = SelectObjectViewMode.NameValuePair;
            }

            // Any mode except NameOnly throws, including the NameValuePair default chosen when the
            // key is absent, so metadata must set SelectObjectEditMode to NameOnly.
            if (Mode != SelectObjectViewMode.NameOnly)
            {
                throw new NotImplementedException("Only NameOnly is supported in this version");
            }
        }

        private void InitializeHostProperties(string visibleVersions)
        {
            var visibleInADM = VersionTokenDecoder.CreateFromString("P=*;S=AD");
            var visibleInPS = VersionTokenDecoder.CreateFromString("P=XA;S=XA");
            var visibleInDialog = VersionTokenDecoder.CreateFromString(visibleVersions);

            // Both flags come from matching fixed version tokens against the host's
            // visibleVersions: the first decides whether the server picker shows, the second
            // whether the script runs during construction.
            ServerSelectionVisibility = visibleInADM.Match(visibleInDialog) ? Visibility.Visible : Visibility.Collapsed;
            InitializeListOnStart = visibleInPS.Match(visibleInDialog);
        }

        public Visibility ServerSelectionVisibility { get; private set; }
        private bool InitializeListOnStart { get; set; }
        private SelectObjectViewMode Mode { get; set; }
        private object DataObject { get; set; }
        private PropertyInfo ValueProperty { get; set; }
        public ICommand ChangeServer { get; private set; }
        public string Value
        {
            get
            {
                // A non-string value in the data object's Value property reads as null.
                return ValueProperty.GetValue(DataObject, null) as string;
            }

            set
            {
                ValueProperty.SetValue(DataObject, value, null);
            }
        }

        private void RunScript()
        {
            // Only one run at a time: _host stays set until hostCompleted clears it.
            if (_host != null)
                throw new InvalidOperationException();

            _host = new SelectObjectPowerShellHost(PrepareScriptForExecution());
            _host.Completed += hostCompleted;
            _host.Start();
        }

        private void hostCompleted(object sender, EventArgs e)
        {
            if (_host == null)
                throw new InvalidOperationException();

            // On failure or stop the previous Items stay in place; the host's Exception is not
            // read here.
            if (_host.Succeeded)
                Items = _host.Items;
            
            // Unsubscribing, disposing and clearing _host releases the runspace and lets RunScript
            // be called again.
            _host.Completed -= hostCompleted;
            _host.Dispose();
            _host = null;            
        }

        public string ComputerName
        {
            get { return _computerName; }
            set
            {
                _computerName = value;
                OnPropertyChanged("ComputerName");
            }
        }

        public ObservableCollection<object> Items
        {
            get { return _items; }
            private set
            {
                // Assigning the same collection raises no change notification.
                if (ReferenceEquals(_items, value))
                    return;

                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Compared by reference, since both sides are typed object.
                if (_selectedItem == value)
                    return;

                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        private bool IsRemotable { get { return Script.Contains("{computerName}"); } }

        private IDialogHost DialogHost { get; set; }

        private string PrepareScriptForExecution()
        {
            var scriptForExecution = Script;
            // Example: Script "Get-Item '{id}'" with Value "O'Brien" becomes "Get-Item
            // 'O''Brien'". A null Value escapes to null, and string.Replace with a null
            // replacement removes the placeholder.
            if (scriptForExecution.Contains("{id}"))
                scriptForExecution = scriptForExecution.Replace("{id}", EscapeScriptValue(Value));

            if (IsRemotable)
                scriptForExecution = scriptForExecution.Replace("{computerName}", EscapeScriptValue(ComputerName ?? "."));

            return scriptForExecution;
        }

        private static string EscapeScriptValue(string value)
        {
            if (value == null)
                return null;

            var escaped = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                escaped.Append(c);
                // Each single quote and each typographic single-quote variant is doubled, which
                // writes a literal quote inside a single-quoted PowerShell string; other
                // characters pass through unchanged.
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                    escaped.Append(c);
            }
            return escaped.ToString();
        }

        private string Script { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private string _computerName;
        private ObservableCollection<object> _items;
        private object _selectedItem;
        private SelectObjectPowerShellHost _host;
    }
}
