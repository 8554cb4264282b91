/*
 * Turns a stored setting value into display text by running a lookup script taken from metadata.
 * The script runs in a local PowerShell runspace on a BackgroundWorker. The mode comes from
 * "SelectObjectEditMode" and defaults to NameValuePair; NameOnly shows the raw value and starts no
 * worker. Before the script runs, "{id}" is rewritten to a runspace variable that holds the
 * current value, and "{computerName}" is replaced with ComputerName. The script must yield zero or
 * one object: zero shows an "Unable to resolve" text, and one shows that object's value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;

namespace Obrotro.GroupPolicy.Schema
{
	public sealed class SelectObjectViewViewModel : INotifyPropertyChanged
	{
		private const string IdVariableName = "selectObjectLookupId";

		private string _computerName;

		private string _textBlockContent;

		public SelectObjectViewViewModel(IDictionary<string, string> metadata, object dataObject, IDictionary<Type, System.Collections.IDictionary> stringTables)
		{
			this.DataObject = dataObject;
			// Reflection on the data object's runtime type, and both CurrentValue and NameOnly
			// mode read through it.
			this.ValueProperty = this.DataObject.GetType().GetProperty("Value");
			// The lookup script key is required even in NameOnly mode.
			this.Script = metadata["SelectObjectEditLookup"];
			if (metadata.ContainsKey("SelectObjectEditMode"))
			{
				// Enum.Parse throws for a name that is not a SelectObjectViewMode member.
				this.Mode = (SelectObjectViewMode) Enum.Parse(typeof(SelectObjectViewMode), metadata["SelectObjectEditMode"]);
			}
			else
			{
				this.Mode = SelectObjectViewMode.NameValuePair;
			}
			// Set before the worker starts, so "." is the value PrepareScriptForExecution
			// substitutes.
			this.ComputerName = ".";
			if (this.Mode == SelectObjectViewMode.NameOnly)
			{
				// NameOnly shows the stored value as it is and runs no script.
				this.TextBlockContent = ValueProperty.GetValue(DataObject, null).ToString();
			}
			else
			{
				BackgroundWorker = new BackgroundWorker();
				BackgroundWorker.DoWork += BackgroundWorker_DoWork;
				BackgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
				BackgroundWorker.RunWorkerAsync();
			}
		}

		private SelectObjectViewMode Mode
		{
			get;
			set;
		}

		private object DataObject
		{
			get;
			set;
		}

		private PropertyInfo ValueProperty
		{
			get;
			set;
		}

		private string CurrentValue
		{
			get
			{
				return this.ValueProperty.GetValue(this.DataObject, null) as string;
			}
		}

		void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// An error or a cancellation leaves TextBlockContent unchanged.
			if ((e.Error == null) && (e.Cancelled == false))
			{
				var items = e.Result as ICollection<_item>;
				if (items.Count == 0)
				{
					TextBlockContent = String.Format("Unable to resolve ({0})", CurrentValue);
				}
				else if (items.Count > 1)
				{
					// This is thrown from the completion handler, not from the worker, so it is
					// not caught in e.Error.
					throw new InvalidOperationException("The lookup script should only return one item");
				}
				else
				{
					TextBlockContent = items.First().Value;;
				}
			}
		}

		void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			e.Result = RunScript();
		}

		private ICollection<_item> RunScript()
		{
			var scriptTemplate = PrepareScriptForExecution();

			using (var runspace = RunspaceFactory.CreateRunspace())
			{
				runspace.Open();
				// The id enters the runspace as a variable, so its value reaches the script as
				// data rather than as spliced script text.
				runspace.SessionStateProxy.SetVariable(IdVariableName, this.CurrentValue);
				using (var pipeline = runspace.CreatePipeline())
				{
					pipeline.Commands.AddScript(scriptTemplate);
					// Closing input means the pipeline runs with no input objects.
					pipeline.Input.Close();
					var results = pipeline.Invoke();

					if (Mode == SelectObjectViewMode.NameValuePair)
					{
						// In NameValuePair mode, the first property becomes Id and the second
						// becomes Value, e.g. properties (42, "Finance") give Value "Finance".
						// Otherwise the first property fills both.
						return new List<_item>(results.Select(item => new _item {Id = item.Properties.First().Value.ToString(), Value = item.Properties.Skip(1).First().Value.ToString()}));
					}
					return new List<_item>(results.Select(item => new _item {Id = item.Properties.First().Value.ToString(), Value = item.Properties.First().Value.ToString()}));
				}
			}
		}

		private class _item
		{
			public string Id
			{
				get;
				set;
			}

			public string Value
			{
				get;
				set;
			}
		}

		private BackgroundWorker BackgroundWorker
		{
			get;
			set;
		}

		public string ComputerName
		{
			get
			{
				return this._computerName;
			}
			set
			{
				this._computerName = value;
				this.OnPropertyChanged("ComputerName");
			}
		}

		public string TextBlockContent
		{
			get
			{
				return this._textBlockContent;
			}
			set
			{
				this._textBlockContent = value;
				this.OnPropertyChanged("TextBlockContent");
			}
		}

		private bool IsRemotable
		{
			get
			{
				return this.Script.Contains("{computerName}");
			}
		}

		private string PrepareScriptForExecution()
		{
			var scriptTemplate = this.Script;
			if (scriptTemplate.Contains("{id}"))
			{
				// For example, "Get-Group {id}" becomes "Get-Group ${selectObjectLookupId}".
				scriptTemplate = scriptTemplate.Replace("{id}", "${" + IdVariableName + "}");
			}
			if (this.IsRemotable)
			{
				scriptTemplate = scriptTemplate.Replace("{computerName}", this.ComputerName);
			}
			return scriptTemplate;
		}

		private string Script
		{
			get;
			set;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
