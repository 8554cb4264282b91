namespace com.obrotro.xml.rt {
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Base class of every generated message type. The message types implement XmlMessage
  /// themselves; the base supplies the helpers their setters use to add one entry to a repeated
  /// field, so repeated elements keep their document order.
  /// </summary>
  public abstract class BaseXmlMessage {
    protected static void ExtendArray<T>(ref T[] array, T value) {
      if (array == null) {
        array = new T[] { value };
        return;
      }
      Array.Resize(ref array, array.Length + 1);
      array[array.Length - 1] = value;
    }

    protected static void ExtendList<T>(ref List<T> list, T value) {
      if (list == null) {
        list = new List<T>();
      }
      list.Add(value);
    }
  }
}
