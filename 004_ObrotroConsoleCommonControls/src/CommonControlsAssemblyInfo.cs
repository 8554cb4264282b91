using System;
using System.Reflection;

[assembly: AssemblyVersion(VersionConstants.Version)]
[assembly: AssemblyFileVersion(VersionConstants.Version)]
