// Stand-in for the tracing library's module attribute (Obrotro.Diagnostics): the module's name
// and identifier.
using System;

namespace Obrotro.Diagnostics
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class TracingModuleAttribute : Attribute
    {
        public TracingModuleAttribute(string name, string id)
        {
            Name = name;
            Id = new Guid(id);
        }

        public string Name { get; private set; }

        public Guid Id { get; private set; }
    }
}
