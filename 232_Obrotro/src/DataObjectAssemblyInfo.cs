using System;
using System.Reflection;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("CDM Policies Data Object")]
[assembly: AssemblyDescription("This assembly holds data objects for the client drive mapping policies.")]
[assembly: AssemblyCompany("Obrotro Systems, Inc.")]
[assembly: AssemblyProduct("CDM Policies Data Object")]
[assembly: AssemblyCopyright("Copyright (c) 2009 Obrotro Systems, Inc. All Rights Reserved")]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components. If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib whenever this project
// is exposed to COM
[assembly: Guid("c3c84e29-f4d8-405b-aa84-84b321674690")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version
//      Build Number
//      Revision
[assembly: AssemblyVersion("1.5.2.0")]
