/*
 * Resolves a button's effective enabled, visible and text values from owner settings and optional
 * page overrides, and invokes optional delegates with fallbacks when they are null.
 */
using System;

namespace Obrotro.Windows.Controls.PropertyEditors
{
  static class PropertyEditorHelper
  {
    /// <summary>
    /// Allowed gates everything; otherwise the button is enabled only when both the resolved
    /// enabled and resolved visible values are true. Example: allowed, owner enabled and visible,
    /// page enabled null, page visible false gives enabled true and visible false, so the result is
    /// false.
    /// </summary>
    public static bool GetEffectiveButtonEnabledValue(bool ownerAllowedValue, bool ownerEnabledValue, bool ownerVisibleValue, bool? pageEnabledValue, bool? pageVisibleValue)
    {
      if (!ownerAllowedValue)
        return false;

      var effectiveEnabledValue = GetEffectiveBooleanValue(ownerEnabledValue, pageEnabledValue);
      var effectiveVisibleValue = GetEffectiveBooleanValue(ownerVisibleValue, pageVisibleValue);

      if (effectiveEnabledValue)
        return effectiveVisibleValue;
      return false;
    }

    public static bool GetEffectiveButtonVisibleValue(bool ownerValue, bool? pageValue)
    {
      return GetEffectiveBooleanValue(ownerValue, pageValue);
    }

    /// <summary>
    /// Empty text counts as unset, so page text wins over owner text, which wins over the default.
    /// </summary>
    public static string GetEffectiveButtonTextValue(string defaultValue, string ownerValue, string pageValue)
    {
      if (!String.IsNullOrEmpty(pageValue))
        return pageValue;
      if (!String.IsNullOrEmpty(ownerValue))
        return ownerValue;
      return defaultValue;
    }

    public static void InvokeAction<TParameter>(Action<TParameter> action, TParameter parameter)
    {
      if (action != null)
        action(parameter);
    }

    public static TResult InvokeFunc<TParameter, TResult>(Func<TParameter, TResult> func, TParameter parameter, TResult defaultValue)
    {
      if (func != null)
        return func(parameter);
      return defaultValue;
    }

    static bool GetEffectiveBooleanValue(bool ownerValue, bool? pageValue)
    {
      if (pageValue == null)
        return ownerValue;
      return pageValue.Value;
    }
  }
}
