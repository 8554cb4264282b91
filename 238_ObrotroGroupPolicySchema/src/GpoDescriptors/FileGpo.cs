/*
 * Describes a policy stored in a file, selected through the "File" parameter set. CreateParameters
 * builds the dynamic parameters, the constructor keeps the dictionary once it is bound, and each
 * getter reads from it. Exactly one of User or Computer must be set. The file value then comes
 * back from the matching getter, and the other getter returns null.
 */
namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System;
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.GroupPolicy.Schema.Resources;

    public class FileGpo : IDescriptor
    {
        public static RuntimeDefinedParameterDictionary CreateParameters()
        {
            var parameters = new RuntimeDefinedParameterDictionary();

            parameters.Add(
                "FileGpo",
                new RuntimeDefinedParameter(
                    "FileGpo",
                    typeof(string),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute
                                {
                                    // FileGpo has no Position, so callers must pass it by name or
                                    // by its "file" alias.
                                    ParameterSetName = "File",
                                    Mandatory = true,
                                },
                            new AliasAttribute("file")
                        }));

            parameters.Add(
                "User",
                new RuntimeDefinedParameter(
                    "User",
                    typeof(SwitchParameter),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute { ParameterSetName = "File" },
                        }));

            parameters.Add(
                "Computer",
                new RuntimeDefinedParameter(
                    "Computer",
                    typeof(SwitchParameter),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute { ParameterSetName = "File" },
                        }));

            parameters.Add(
                "Xml",
                new RuntimeDefinedParameter(
                    "Xml",
                    typeof(SwitchParameter),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute { ParameterSetName = "File" },
                        }));

            parameters.Add(
                "SupportedVersions",
                new RuntimeDefinedParameter(
                    "SupportedVersions",
                    typeof(string),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute { ParameterSetName = "File" },
                        }));

            return parameters;
        }

        private readonly RuntimeDefinedParameterDictionary _parameters;

        public FileGpo(RuntimeDefinedParameterDictionary parameters)
        {
            _parameters = parameters;
        }

        public string SupportedVersions()
        {
            var supportedVersions = _parameters["SupportedVersions"];
            // Falls back to "P=*" when the caller passes no SupportedVersions value.
            return supportedVersions.IsSet ? (string)supportedVersions.Value : "P=*";
        }

        public object GetUserType()
        {
            return GpoType.File;
        }

        public object GetMachineType()
        {
            return GpoType.File;
        }

        public object GetUserGpo()
        {
            // With User set, this returns the FileGpo value. With Computer set instead, it returns
            // null, so the user side is left unspecified.
            return IfSet(_parameters, "User", _parameters["FileGpo"].Value);
        }

        public object GetMachineGpo()
        {
            return IfSet(_parameters, "Computer", _parameters["FileGpo"].Value);
        }

        public bool UseXml()
        {
            // Returns true only when Xml is set, otherwise default(bool), which is false. Like the
            // other getters, it still requires exactly one of User or Computer.
            return IfSet(_parameters, "Xml", true);
        }

        /// <summary>
        /// Returns rtn when the named parameter is set, otherwise default(T): null for object
        /// results and false for bool.
        /// </summary>
        private static T IfSet<T>(RuntimeDefinedParameterDictionary parameters, string parameter, T rtn)
        {
            // Equal IsSet values mean both switches or neither were given, for example User and
            // Computer both set. The check runs on every call, so each getter throws until the
            // caller picks exactly one.
            if (parameters["User"].IsSet == parameters["Computer"].IsSet)
            {
                throw new ParameterBindingException(Strings.ErrorFileGpoParams);
            }

            return parameters[parameter].IsSet ? rtn : default(T);
        }
    }
}
