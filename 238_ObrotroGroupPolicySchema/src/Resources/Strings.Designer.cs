namespace Obrotro.GroupPolicy.Schema.Resources {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings
    {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _culture;
        
        private Strings()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.Schema.Resources.Strings", typeof(Strings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }

        public static string GroupPath
        {
            get
            {
                return Raw.GroupPath;
            }
        }
        
        public static string SettingName
        {
            get
            {
                return Raw.SettingName;
            }
        }
        
        public static string FilterResult
        {
            get
            {
                return Raw.FilterResult;
            }
        }
        
        public static string GroupsAndSettings
        {
            get
            {
                return Raw.GroupsAndSettings;
            }
        }
        
        public static string FilterResults
        {
            get
            {
                return Raw.FilterResults;
            }
        }
        
        public static string GroupFilters
        {
            get
            {
                return Raw.GroupFilters;
            }
        }
        
        public static string SettingFilters
        {
            get
            {
                return Raw.SettingFilters;
            }
        }
        
        public static string NoFilterDescription
        {
            get
            {
                return Raw.NoFilterDescription;
            }
        }
        
        public static string NoFilterResultStringsTrue
        {
            get
            {
                return Raw.NoFilterResultStringsTrue;
            }
        }
        
        public static string NoFilterResultStringsFalse
        {
            get
            {
                return Raw.NoFilterResultStringsFalse;
            }
        }
        
        public static string Disabled
        {
            get
            {
                return Raw.Disabled;
            }
        }
        
        public static string Enabled
        {
            get
            {
                return Raw.Enabled;
            }
        }
        
        public static string Setting
        {
            get
            {
                return Raw.Setting;
            }
        }
        
        public static string Value
        {
            get
            {
                return Raw.Value;
            }
        }
        
        public static string Winner
        {
            get
            {
                return Raw.Winner;
            }
        }
        
        public static string Path
        {
            get
            {
                return Raw.Path;
            }
        }
        
        public static string SetValue
        {
            get
            {
                return Raw.SetValue;
            }
        }
        
        public static string State
        {
            get
            {
                return Raw.State;
            }
        }
        
        public static string WinningSetting
        {
            get
            {
                return Raw.WinningSetting;
            }
        }
        
        public static string CreateKey
        {
            get
            {
                return Raw.CreateKey;
            }
        }
        
        public static string DeleteKey
        {
            get
            {
                return Raw.DeleteKey;
            }
        }
        
        public static string DeleteTree
        {
            get
            {
                return Raw.DeleteTree;
            }
        }
        
        public static string DeleteValue
        {
            get
            {
                return Raw.DeleteValue;
            }
        }
        
        public static string DeleteValues
        {
            get
            {
                return Raw.DeleteValues;
            }
        }
        
        public static string ExtraRegistrySettings
        {
            get
            {
                return Raw.ExtraRegistrySettings;
            }
        }
        
        public static string FormattedValue
        {
            get
            {
                return Raw.FormattedValue;
            }
        }
        
        public static string ValueLabel
        {
            get
            {
                return Raw.ValueLabel;
            }
        }
        
        public static string ValueLabelWithUnits(string units)
        {
            return Format(Raw.ValueLabelWithUnits, new object[] {units});
        }
        
        public static string MultistringLabel
        {
            get
            {
                return Raw.MultistringLabel;
            }
        }
        
        public static string ErrorGpoNotFound(string name)
        {
            return Format(Raw.ErrorGpoNotFound, new object[] {name});
        }
        
        public static string ErrorGpoAmbiguousMatch(string name)
        {
            return Format(Raw.ErrorGpoAmbiguousMatch, new object[] {name});
        }
        
        public static string ErrorFileGpoParams
        {
            get
            {
                return Raw.ErrorFileGpoParams;
            }
        }
        
        public static string Allowed
        {
            get
            {
                return Raw.Allowed;
            }
        }
        
        public static string Prohibited
        {
            get
            {
                return Raw.Prohibited;
            }
        }
        
        public static string GenericAllowedDescription
        {
            get
            {
                return Raw.GenericAllowedDescription;
            }
        }
        
        public static string GenericProhibitedDescription
        {
            get
            {
                return Raw.GenericProhibitedDescription;
            }
        }
        
        public static string AllowedLabel
        {
            get
            {
                return Raw.AllowedLabel;
            }
        }
        
        public static string DisabledLabel
        {
            get
            {
                return Raw.DisabledLabel;
            }
        }
        
        public static string EnabledLabel
        {
            get
            {
                return Raw.EnabledLabel;
            }
        }
        
        public static string GenericDisabledDescription
        {
            get
            {
                return Raw.GenericDisabledDescription;
            }
        }
        
        public static string GenericEnabledDescription
        {
            get
            {
                return Raw.GenericEnabledDescription;
            }
        }
        
        public static string ProhibitedLabel
        {
            get
            {
                return Raw.ProhibitedLabel;
            }
        }
        
        public static string ObjectLookupErrorOccurred
        {
            get
            {
                return Raw.ObjectLookupErrorOccurred;
            }
        }
        
        public static string AcceptText
        {
            get
            {
                return Raw.AcceptText;
            }
        }
        
        public static string CancelText
        {
            get
            {
                return Raw.CancelText;
            }
        }
        
        public static string SelectObjectSpecifyServer_Cancelling
        {
            get
            {
                return Raw.SelectObjectSpecifyServer_Cancelling;
            }
        }
        
        public static string SelectObjectSpecifyServer_ComputerName
        {
            get
            {
                return Raw.SelectObjectSpecifyServer_ComputerName;
            }
        }
        
        public static string SelectObjectSpecifyServer_InstallPowerShell
        {
            get
            {
                return Raw.SelectObjectSpecifyServer_InstallPowerShell;
            }
        }
        
        public static string SelectObjectSpecifyServer_Instruction
        {
            get
            {
                return Raw.SelectObjectSpecifyServer_Instruction;
            }
        }
        
        public static string SelectObjectSpecifyServer_RetrievingList
        {
            get
            {
                return Raw.SelectObjectSpecifyServer_RetrievingList;
            }
        }
        
        public static string SelectObject_ComboBoxLabel
        {
            get
            {
                return Raw.SelectObject_ComboBoxLabel;
            }
        }
        
        public static string SelectObject_RetrieveListButton
        {
            get
            {
                return Raw.SelectObject_RetrieveListButton;
            }
        }
        
        public static string SelectObject_RetrieveListButtonHelpText
        {
            get
            {
                return Raw.SelectObject_RetrieveListButtonHelpText;
            }
        }
        
        public static string SpecifyComputer
        {
            get
            {
                return Raw.SpecifyComputer;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw
        {
            private Raw() {}
            
            public static string GroupPath
            {
                get
                {
                    return ResourceManager.GetString("GroupPath", Culture);
                }
            }
            
            public static string SettingName
            {
                get
                {
                    return ResourceManager.GetString("SettingName", Culture);
                }
            }
            
            public static string FilterResult
            {
                get
                {
                    return ResourceManager.GetString("FilterResult", Culture);
                }
            }
            
            public static string GroupsAndSettings
            {
                get
                {
                    return ResourceManager.GetString("GroupsAndSettings", Culture);
                }
            }
            
            public static string FilterResults
            {
                get
                {
                    return ResourceManager.GetString("FilterResults", Culture);
                }
            }
            
            public static string GroupFilters
            {
                get
                {
                    return ResourceManager.GetString("GroupFilters", Culture);
                }
            }
            
            public static string SettingFilters
            {
                get
                {
                    return ResourceManager.GetString("SettingFilters", Culture);
                }
            }
            
            public static string NoFilterDescription
            {
                get
                {
                    return ResourceManager.GetString("NoFilterDescription", Culture);
                }
            }
            
            public static string NoFilterResultStringsTrue
            {
                get
                {
                    return ResourceManager.GetString("NoFilterResultStringsTrue", Culture);
                }
            }
            
            public static string NoFilterResultStringsFalse
            {
                get
                {
                    return ResourceManager.GetString("NoFilterResultStringsFalse", Culture);
                }
            }
            
            public static string Disabled
            {
                get
                {
                    return ResourceManager.GetString("Disabled", Culture);
                }
            }
            
            public static string Enabled
            {
                get
                {
                    return ResourceManager.GetString("Enabled", Culture);
                }
            }
            
            public static string Setting
            {
                get
                {
                    return ResourceManager.GetString("Setting", Culture);
                }
            }
            
            public static string Value
            {
                get
                {
                    return ResourceManager.GetString("Value", Culture);
                }
            }
            
            public static string Winner
            {
                get
                {
                    return ResourceManager.GetString("Winner", Culture);
                }
            }
            
            public static string Path
            {
                get
                {
                    return ResourceManager.GetString("Path", Culture);
                }
            }
            
            public static string SetValue
            {
                get
                {
                    return ResourceManager.GetString("SetValue", Culture);
                }
            }
            
            public static string State
            {
                get
                {
                    return ResourceManager.GetString("State", Culture);
                }
            }
            
            public static string WinningSetting
            {
                get
                {
                    return ResourceManager.GetString("WinningSetting", Culture);
                }
            }
            
            public static string CreateKey
            {
                get
                {
                    return ResourceManager.GetString("CreateKey", Culture);
                }
            }
            
            public static string DeleteKey
            {
                get
                {
                    return ResourceManager.GetString("DeleteKey", Culture);
                }
            }
            
            public static string DeleteTree
            {
                get
                {
                    return ResourceManager.GetString("DeleteTree", Culture);
                }
            }
            
            public static string DeleteValue
            {
                get
                {
                    return ResourceManager.GetString("DeleteValue", Culture);
                }
            }
            
            public static string DeleteValues
            {
                get
                {
                    return ResourceManager.GetString("DeleteValues", Culture);
                }
            }
            
            public static string ExtraRegistrySettings
            {
                get
                {
                    return ResourceManager.GetString("ExtraRegistrySettings", Culture);
                }
            }
            
            public static string FormattedValue
            {
                get
                {
                    return ResourceManager.GetString("FormattedValue", Culture);
                }
            }
            
            public static string ValueLabel
            {
                get
                {
                    return ResourceManager.GetString("ValueLabel", Culture);
                }
            }
            
            public static string ValueLabelWithUnits
            {
                get
                {
                    return ResourceManager.GetString("ValueLabelWithUnits", Culture);
                }
            }
            
            public static string MultistringLabel
            {
                get
                {
                    return ResourceManager.GetString("MultistringLabel", Culture);
                }
            }
            
            public static string ErrorGpoNotFound
            {
                get
                {
                    return ResourceManager.GetString("ErrorGpoNotFound", Culture);
                }
            }
            
            public static string ErrorGpoAmbiguousMatch
            {
                get
                {
                    return ResourceManager.GetString("ErrorGpoAmbiguousMatch", Culture);
                }
            }
            
            public static string ErrorFileGpoParams
            {
                get
                {
                    return ResourceManager.GetString("ErrorFileGpoParams", Culture);
                }
            }
            
            public static string Allowed
            {
                get
                {
                    return ResourceManager.GetString("Allowed", Culture);
                }
            }
            
            public static string Prohibited
            {
                get
                {
                    return ResourceManager.GetString("Prohibited", Culture);
                }
            }
            
            public static string GenericAllowedDescription
            {
                get
                {
                    return ResourceManager.GetString("GenericAllowedDescription", Culture);
                }
            }
            
            public static string GenericProhibitedDescription
            {
                get
                {
                    return ResourceManager.GetString("GenericProhibitedDescription", Culture);
                }
            }
            
            public static string AllowedLabel
            {
                get
                {
                    return ResourceManager.GetString("AllowedLabel", Culture);
                }
            }
            
            public static string DisabledLabel
            {
                get
                {
                    return ResourceManager.GetString("DisabledLabel", Culture);
                }
            }
            
            public static string EnabledLabel
            {
                get
                {
                    return ResourceManager.GetString("EnabledLabel", Culture);
                }
            }
            
            public static string GenericDisabledDescription
            {
                get
                {
                    return ResourceManager.GetString("GenericDisabledDescription", Culture);
                }
            }
            
            public static string GenericEnabledDescription
            {
                get
                {
                    return ResourceManager.GetString("GenericEnabledDescription", Culture);
                }
            }
            
            public static string ProhibitedLabel
            {
                get
                {
                    return ResourceManager.GetString("ProhibitedLabel", Culture);
                }
            }
            
            public static string ObjectLookupErrorOccurred
            {
                get
                {
                    return ResourceManager.GetString("ObjectLookupErrorOccurred", Culture);
                }
            }
            
            public static string AcceptText
            {
                get
                {
                    return ResourceManager.GetString("AcceptText", Culture);
                }
            }
            
            public static string CancelText
            {
                get
                {
                    return ResourceManager.GetString("CancelText", Culture);
                }
            }
            
            public static string SelectObjectSpecifyServer_Cancelling
            {
                get
                {
                    return ResourceManager.GetString("SelectObjectSpecifyServer_Cancelling", Culture);
                }
            }
            
            public static string SelectObjectSpecifyServer_ComputerName
            {
                get
                {
                    return ResourceManager.GetString("SelectObjectSpecifyServer_ComputerName", Culture);
                }
            }
            
            public static string SelectObjectSpecifyServer_InstallPowerShell
            {
                get
                {
                    return ResourceManager.GetString("SelectObjectSpecifyServer_InstallPowerShell", Culture);
                }
            }
            
            public static string SelectObjectSpecifyServer_Instruction
            {
                get
                {
                    return ResourceManager.GetString("SelectObjectSpecifyServer_Instruction", Culture);
                }
            }
            
            public static string SelectObjectSpecifyServer_RetrievingList
            {
                get
                {
                    return ResourceManager.GetString("SelectObjectSpecifyServer_RetrievingList", Culture);
                }
            }
            
            public static string SelectObject_ComboBoxLabel
            {
                get
                {
                    return ResourceManager.GetString("SelectObject_ComboBoxLabel", Culture);
                }
            }
            
            public static string SelectObject_RetrieveListButton
            {
                get
                {
                    return ResourceManager.GetString("SelectObject_RetrieveListButton", Culture);
                }
            }
            
            public static string SelectObject_RetrieveListButtonHelpText
            {
                get
                {
                    return ResourceManager.GetString("SelectObject_RetrieveListButtonHelpText", Culture);
                }
            }
            
            public static string SpecifyComputer
            {
                get
                {
                    return ResourceManager.GetString("SpecifyComputer", Culture);
                }
            }
        }
    }
}
