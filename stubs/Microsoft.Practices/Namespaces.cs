// Bridge, not a replacement: the old Microsoft.Practices namespaces that the parts' using
// directives name. Their types come from NuGet Unity 5 and CommonServiceLocator 2, whose own
// namespaces the build imports with Using items (Directory.Build.targets).
namespace Microsoft.Practices.Unity { }
namespace Microsoft.Practices.ServiceLocation { }
