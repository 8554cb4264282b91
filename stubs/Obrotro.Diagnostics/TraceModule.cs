// Stand-in for the tracing library's module base class (Obrotro.Diagnostics): a tracing module is a
// class that carries a TracingModuleAttribute with its name and identifier (its callers also mark it
// RunInstaller for the Windows installer tools, which have nothing to register here).
namespace Obrotro.Diagnostics
{
    public class TraceModule
    {
    }
}
