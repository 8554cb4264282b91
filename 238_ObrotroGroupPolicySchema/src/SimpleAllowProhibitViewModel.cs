/*
 * Maps a setting's integer "State" property to a pair of allow/prohibit booleans and to display
 * texts. The property is read and written by name through TypeDescriptor. State 1 means allowed, 2
 * means prohibited, and 0 falls back to the metadata "Default" entry when formatting. When the
 * metadata contains the "UI_EnabledDisabled" key, the wording switches to enabled/disabled. The
 * label and the descriptions come from the string table for the setting's runtime type, and the
 * generic resource texts are used where that table lacks a description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.GroupPolicy.Schema
{
	public class SimpleAllowProhibitViewModel : INotifyPropertyChanged
	{
		public SimpleAllowProhibitViewModel(object setting, IDictionary<string, string> metadata, IDictionary<System.Type, System.Collections.IDictionary> stringTables)
		{
			this.SettingObject = setting;
			this.Metadata = metadata;
			// The string table is chosen once, by the setting's exact runtime type.
			this.LocalizedStrings = stringTables[this.SettingObject.GetType()];
		}

		public bool ValueAllowed
		{
			get
			{
				return State == 1;
			}
			set
			{
				// Writing false stores 2, so clearing one option selects the other. State 0 reads
				// as neither option.
				State = value ? 1 : 2;
			}
		}

		public bool ValueProhibited
		{
			get
			{
				return State == 2;
			}
			set
			{
				State = value ? 2 : 1;
			}
		}

		public string Label
		{
			get
			{
				if (this.LocalizedStrings.Contains(ValueString))
				{
					return this.LocalizedStrings[ValueString].ToString();
				}
				return string.Empty;
			}
		}

		public string FormattedValue
		{
			get
			{
				var state = State;

                // State 0 is resolved from Default: "true" in any letter case gives 1, and any
                // other text gives 2. The Default key must exist in that case.
                if (state == 0)
                {
                    bool enabled;
                    state = (bool.TryParse(Metadata[DefaultString], out enabled) && enabled) 
                        ? 1
                        : 2;
                }

				string stateString;
				switch (state)
				{
					case 1:
						stateString = UseEnabledDisabled ? Obrotro.GroupPolicy.Schema.Resources.Strings.Enabled : Obrotro.GroupPolicy.Schema.Resources.Strings.Allowed;
						break;
					// Covers 2 and any other stored value.
					default:
						stateString = UseEnabledDisabled ? Obrotro.GroupPolicy.Schema.Resources.Strings.Disabled : Obrotro.GroupPolicy.Schema.Resources.Strings.Prohibited;
						break;
				}

				if (Label == string.Empty)
				{
					return stateString;
				}
				// For example, the label "Firewall" and the text "Allowed" give "Firewall
				// Allowed".
				return Label + " " + stateString;
			}
		}

		public string AllowedLabel
		{
			get
			{
				if (!UseEnabledDisabled)
				{
					return Obrotro.GroupPolicy.Schema.Resources.Strings.AllowedLabel;
				}
				return Obrotro.GroupPolicy.Schema.Resources.Strings.EnabledLabel;
			}
		}

		public string ProhibitedLabel
		{
			get
			{
				if (!UseEnabledDisabled)
				{
					return Obrotro.GroupPolicy.Schema.Resources.Strings.ProhibitedLabel;
				}
				return Obrotro.GroupPolicy.Schema.Resources.Strings.DisabledLabel;
			}
		}

		public string AllowedDescription
		{
			get
			{
				if (this.LocalizedStrings.Contains(AllowedDescriptionString))
				{
					return this.LocalizedStrings[AllowedDescriptionString].ToString();
				}
				if (!UseEnabledDisabled)
				{
					return Obrotro.GroupPolicy.Schema.Resources.Strings.GenericAllowedDescription;
				}
				return Obrotro.GroupPolicy.Schema.Resources.Strings.GenericEnabledDescription;
			}
		}

		public string ProhibitedDescription
		{
			get
			{
				if (this.LocalizedStrings.Contains(ProhibitedDescriptionString))
				{
					return this.LocalizedStrings[ProhibitedDescriptionString].ToString();
				}
				if (!UseEnabledDisabled)
				{
					return Obrotro.GroupPolicy.Schema.Resources.Strings.GenericProhibitedDescription;
				}
				return Obrotro.GroupPolicy.Schema.Resources.Strings.GenericDisabledDescription;
			}
		}

		#region event

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string property)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
		#endregion

		private object SettingObject
		{
			get;
			set;
		}

		private IDictionary<string, string> Metadata
		{
			get;
			set;
		}

		private IDictionary LocalizedStrings
		{
			get;
			set;
		}

		private int State
		{
			// The value is unboxed to int, so the setting's State property must hold an int.
			get { return (int) TypeDescriptor.GetProperties(SettingObject)[StateString].GetValue(SettingObject); }
			set
			{
				TypeDescriptor.GetProperties(SettingObject)[StateString].SetValue(SettingObject, value);
				// Only the texts that depend on State are re-announced; the label and descriptions
				// do not depend on it.
				OnPropertyChanged("ValueAllowed");
				OnPropertyChanged("ValueProhibited");
				OnPropertyChanged("FormattedValue");
			}
		}

		private bool UseEnabledDisabled
		{
			// Only the key's presence counts, and its value is ignored.
			get { return Metadata.Keys.Contains(UseEnabledDisabledString); }
		}

		const string UseEnabledDisabledString = "UI_EnabledDisabled";
		const string AllowedDescriptionString = "AllowedDescription";
		const string ProhibitedDescriptionString = "ProhibitedDescription";
		const string ValueString = "Value";
		const string StateString = "State";
		const string DefaultString = "Default";
	}
}
