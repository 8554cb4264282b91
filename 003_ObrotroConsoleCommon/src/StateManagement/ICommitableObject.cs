/*
 * Extends IEditableObject with a staleness flag, an EditEnded event, and a method returning the
 * updated value.
 */
using System;
using System.ComponentModel;

namespace Obrotro.Console.Common.StateManagement
{
    public interface ICommitableObject : IEditableObject
    {
        bool IsStale { get; }
        event EventHandler EditEnded;

        object GetUpdatedValue();
    }
}
