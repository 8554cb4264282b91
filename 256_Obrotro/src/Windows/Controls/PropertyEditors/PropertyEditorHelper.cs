/*
 * Combines owner-level and page-level button settings into effective values, and calls optional
 * delegates with fallback results. When a page value is present, it overrides the owner's value.
 */
using System;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    internal static class PropertyEditorHelper
    {
        /// <summary>
        /// Returns false whenever the owner disallows the button. Otherwise enabled and visible are
        /// each resolved with the page value taking precedence, and both must be true. Example:
        /// owner enabled and visible, page enabled null and page visible false give true and false,
        /// so the result is false.
        /// </summary>
        public static bool GetEffectiveButtonEnabledValue(
            bool ownerAllowedValue,
            bool ownerEnabledValue,
            bool ownerVisibleValue,
            bool? pageEnabledValue,
            bool? pageVisibleValue)
        {
            if (!ownerAllowedValue)
            {
                return false;
            }

            bool ownerButtonEnabled = GetEffectiveBooleanValue(ownerEnabledValue, pageEnabledValue);
            bool ownerButtonVisible = GetEffectiveBooleanValue(ownerVisibleValue, pageVisibleValue);
            return ownerButtonEnabled && ownerButtonVisible;
        }

        public static bool GetEffectiveButtonVisibleValue(bool ownerValue, bool? pageValue)
        {
            return GetEffectiveBooleanValue(ownerValue, pageValue);
        }

        /// <summary>
        /// A null or empty page text falls back to the owner text, then to defaultValue.
        /// </summary>
        public static string GetEffectiveButtonTextValue(string defaultValue, string ownerValue, string pageValue)
        {
            if (!string.IsNullOrEmpty(pageValue))
            {
                return pageValue;
            }

            if (!string.IsNullOrEmpty(ownerValue))
            {
                return ownerValue;
            }

            return defaultValue;
        }

        public static void InvokeAction<TParameter>(Action<TParameter> action, TParameter parameter)
        {
            if (action != null)
            {
                action.Invoke(parameter);
            }
        }

        /// <summary>
        /// A null func yields defaultValue instead of throwing, so each caller chooses the result
        /// of an unset hook.
        /// </summary>
        public static TResult InvokeFunc<TParameter, TResult>(Func<TParameter, TResult> func, TParameter parameter, TResult defaultValue)
        {
            if (func != null)
            {
                return func.Invoke(parameter);
            }

            return defaultValue;
        }

        private static bool GetEffectiveBooleanValue(bool ownerValue, bool? pageValue)
        {
            if (pageValue == null)
            {
                return ownerValue;
            }

            return (bool)pageValue;
        }
    }
}
