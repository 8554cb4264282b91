/*
 * Exposes a setting's integer "State" property as IsEnabled, where 1 means enabled and 2 means
 * disabled. The property is read and written by name through TypeDescriptor. The label comes from
 * the "Value" entry of the string table for the setting's runtime type. FormattedValue joins that
 * label with the localized Enabled or Disabled text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.GroupPolicy.Schema
{
	public class SimpleBooleanViewModel : INotifyPropertyChanged
	{
		private const string StateString = "State";

		private const string ValueString = "Value";

		private const int EnabledState = 1;

		private const int DisabledState = 2;

		public SimpleBooleanViewModel(object setting, IDictionary<Type, System.Collections.IDictionary> stringTables)
		{
			SettingObject = setting;
			StringTables = stringTables;
		}

		public bool IsEnabled
		{
			get
			{
				// Any state other than 1, including 0, reads as disabled.
				return (int)TypeDescriptor.GetProperties(SettingObject)[StateString].GetValue(SettingObject) == EnabledState;
			}
			set
			{
				// The written value is an int, matching the cast used by the getter.
				TypeDescriptor.GetProperties(SettingObject)[StateString].SetValue(SettingObject, value ? EnabledState : DisabledState);
				this.OnPropertyChanged("IsEnabled");
			}
		}

		public string Label
		{
			get
			{
				var table = StringTables[SettingObject.GetType()];
				if (table.Contains(ValueString))
				{
					return StringTables[SettingObject.GetType()][ValueString].ToString();
				}
				return string.Empty;
			}
		}

		public string FormattedValue
		{
			get
			{
				if (Label.Equals(string.Empty))
				{
					if (!IsEnabled)
					{
						return Obrotro.GroupPolicy.Schema.Resources.Strings.Disabled;
					}
					return Obrotro.GroupPolicy.Schema.Resources.Strings.Enabled;
				}

				// For example, the label "Sync" with enabled state gives "Sync" followed by a
				// space and the Enabled text.
				return Label + " " + (IsEnabled ? Obrotro.GroupPolicy.Schema.Resources.Strings.Enabled : Obrotro.GroupPolicy.Schema.Resources.Strings.Disabled);
			}
		}

		#region event

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private object SettingObject
		{
			get;
			set;
		}

		private IDictionary<Type, System.Collections.IDictionary> StringTables
		{
			get;
			set;
		}

		private void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
