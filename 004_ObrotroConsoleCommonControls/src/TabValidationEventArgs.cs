/*
 * Arguments for a tab switch check; a handler sets Success, which starts as false.
 */
using System;

namespace Obrotro.Console.CommonControls
{
  public class TabValidationEventArgs : EventArgs
  {
    public TabValidationEventArgs(int oldTab, int newTab)
    {
      OldTab = oldTab;
      NewTab = newTab;
    }

    public int OldTab { get; private set; }
    public int NewTab { get; private set; }
    public bool Success { get; set; }
  }
}
