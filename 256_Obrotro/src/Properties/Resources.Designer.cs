using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;


namespace Obrotro.Properties
{
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437"), DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        private static CultureInfo _culture;

        private Resources()
        {
        }


        #region Accessors
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    ResourceManager temp = new ResourceManager("Obrotro.Properties.Resources", typeof(Resources).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        /// <summary>
        /// Formats the string value based on the runtime culture.
        /// </summary>
        /// <param name="format">The string to format.</param>
        /// <param name="args">Extra parameters to use in the format string.</param>
        /// <returns>The requested string formatted based on the current culture.</returns>
        public static string Format(string format, params object[] args)
        {
            return string.Format(Culture, format, args);
        }
        #endregion Accessors

        
        #region String properties
                
                
        /// <summary>
        /// Gets a localized string similar to "CANCEL".
        /// </summary>
        public static string PropertySheetCancelButtonText
        {
            get { return Resources.Raw.PropertySheetCancelButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to " and {0}".
        /// </summary>
        public static string AndExceptionPart(string firstExceptionText, string secondExceptionText)
        {
            return Format(Resources.Raw.AndExceptionPart, firstExceptionText, secondExceptionText);
        }

        /// <summary>
        /// Gets a localized string similar to The type '{0}' does not support the EnumMapping class. It can only be used on an enum type.
        /// </summary>
        public static string EnumMappingInvalidTypeException(string typeName)
        {
            return Format(Resources.Raw.EnumMappingInvalidTypeException, typeName);
        }

        /// <summary>
        /// Gets a localized string similar to Therer are missing destionation properties for ({0}).
        /// </summary>
        public static string MissingDestionationPropertiesException(string properties)
        {
            return Format(Resources.Raw.MissingDestionationPropertiesException, properties);
        }

        /// <summary>
        /// Gets a localized string similar to Therer are missing Source properties for ({0}).
        /// </summary>
        public static string MissingSourcePropertiesException(string properties)
        {
            return Format(Resources.Raw.MissingSourcePropertiesException, properties);
        }

        /// <summary>
        /// Gets a localized string similar to The selected items extension was not associated with a multi-select control.
        /// </summary>
        public static string SelectedItemsExtensionInvalidTypeException
        {
            get { return Resources.Raw.SelectedItemsExtensionInvalidTypeException; }
        }

        /// <summary>
        /// Gets a localized string similar to Error.
        /// </summary>
        public static string Error
        {
            get { return Resources.Raw.Error; }
        }

        /// <summary>
        /// Gets a localized string similar to Select Objects.
        /// </summary>
        public static string ObjectPickerCaption
        {
            get { return Resources.Raw.ObjectPickerCaption; }
        }

        /// <summary>
        /// Gets a localized string similar to OK.
        /// </summary>
        public static string PropertySheetAcceptButtonText
        {
            get { return Resources.Raw.PropertySheetAcceptButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to APPLY.
        /// </summary>
        public static string PropertySheetApplyButtonText
        {
            get { return Resources.Raw.PropertySheetApplyButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to Expecting an input of type {0}.
        /// </summary>
        public static string ConverterInputTypeInvalid(string typeName)
        {
            return Format(Resources.Raw.ConverterInputTypeInvalid, typeName);
        }

        /// <summary>
        /// Gets a localized string similar to Expecting a parameter of type {0}.
        /// </summary>
        public static string ConverterParameterTypeInvalid(string typeName)
        {
            return Format(Resources.Raw.ConverterParameterTypeInvalid, typeName);
        }

        /// <summary>
        /// Gets a localized string similar to Expecting a target type of {0}.
        /// </summary>
        public static string ConverterTargetTypeInvalid(string typeName)
        {
            return Format(Resources.Raw.ConverterTargetTypeInvalid, typeName);
        }

        /// <summary>
        /// Gets a localized string similar to &lt;&lt; _BACK.
        /// </summary>
        public static string WizardBackButtonText
        {
            get { return Resources.Raw.WizardBackButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to CANCEL.
        /// </summary>
        public static string WizardCancelButtonText
        {
            get { return Resources.Raw.WizardCancelButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to FINISH.
        /// </summary>
        public static string WizardFinishButtonText
        {
            get { return Resources.Raw.WizardFinishButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to _NEXT >>.
        /// </summary>
        public static string WizardNextButtonText
        {
            get { return Resources.Raw.WizardNextButtonText; }
        }

        /// <summary>
        /// Gets a localized string similar to Steps:.
        /// </summary>
        public static string WizardStepsText
        {
            get { return Resources.Raw.WizardStepsText; }
        }
        #endregion String properties
        
        
        /// <summary>
        /// Provides indexed access to the original (unlocalized) string values in the resource set.
        /// </summary>
        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3532.31437"), DebuggerNonUserCode]
        public class Raw
        {
            private Raw() 
            {
            }

            /// <summary>Looks up the value for the string resource with the key 'PropertySheetCancelButtonText'.</summary>
            public static string PropertySheetCancelButtonText
            {
                get { return Resources.ResourceManager.GetString("PropertySheetCancelButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'AndExceptionPart'.</summary>
            public static string AndExceptionPart
            {
                get { return Resources.ResourceManager.GetString("AndExceptionPart", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'EnumMappingInvalidTypeException'.</summary>
            public static string EnumMappingInvalidTypeException
            {
                get { return Resources.ResourceManager.GetString("EnumMappingInvalidTypeException", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'MissingDestionationPropertiesException'.</summary>
            public static string MissingDestionationPropertiesException
            {
                get { return Resources.ResourceManager.GetString("MissingDestionationPropertiesException", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'MissingSourcePropertiesException'.</summary>
            public static string MissingSourcePropertiesException
            {
                get { return Resources.ResourceManager.GetString("MissingSourcePropertiesException", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'SelectedItemsExtensionInvalidTypeException'.</summary>
            public static string SelectedItemsExtensionInvalidTypeException
            {
                get { return Resources.ResourceManager.GetString("SelectedItemsExtensionInvalidTypeException", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'Error'.</summary>
            public static string Error
            {
                get { return Resources.ResourceManager.GetString("Error", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'ObjectPickerCaption'.</summary>
            public static string ObjectPickerCaption
            {
                get { return Resources.ResourceManager.GetString("ObjectPickerCaption", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'PropertySheetAcceptButtonText'.</summary>
            public static string PropertySheetAcceptButtonText
            {
                get { return Resources.ResourceManager.GetString("PropertySheetAcceptButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'PropertySheetApplyButtonText'.</summary>
            public static string PropertySheetApplyButtonText
            {
                get { return Resources.ResourceManager.GetString("PropertySheetApplyButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'ConverterInputTypeInvalid'.</summary>
            public static string ConverterInputTypeInvalid
            {
                get { return Resources.ResourceManager.GetString("ConverterInputTypeInvalid", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'ConverterParameterTypeInvalid'.</summary>
            public static string ConverterParameterTypeInvalid
            {
                get { return Resources.ResourceManager.GetString("ConverterParameterTypeInvalid", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'ConverterTargetTypeInvalid'.</summary>
            public static string ConverterTargetTypeInvalid
            {
                get { return Resources.ResourceManager.GetString("ConverterTargetTypeInvalid", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'WizardBackButtonText'.</summary>
            public static string WizardBackButtonText
            {
                get { return Resources.ResourceManager.GetString("WizardBackButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'WizardCancelButtonText'.</summary>
            public static string WizardCancelButtonText
            {
                get { return Resources.ResourceManager.GetString("WizardCancelButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'WizardFinishButtonText'.</summary>
            public static string WizardFinishButtonText
            {
                get { return Resources.ResourceManager.GetString("WizardFinishButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'WizardNextButtonText'.</summary>
            public static string WizardNextButtonText
            {
                get { return Resources.ResourceManager.GetString("WizardNextButtonText", Resources.Culture); }
            }

            /// <summary>Looks up the value for the string resource with the key 'WizardStepsText'.</summary>
            public static string WizardStepsText
            {
                get { return Resources.ResourceManager.GetString("WizardStepsText", Resources.Culture); }
            }
        }
    }
}
