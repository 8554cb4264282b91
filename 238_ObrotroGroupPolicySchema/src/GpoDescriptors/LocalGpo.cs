namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;

#if CODE_ANALYSIS
    using System.Diagnostics.CodeAnalysis;
#endif

    public class LocalGpo : IDescriptor
    {
        public static RuntimeDefinedParameterDictionary CreateParameters()
        {
            var parameters = new RuntimeDefinedParameterDictionary();

            parameters.Add(
                "LocalGpo",
                new RuntimeDefinedParameter(
                    "LocalGpo",
                    typeof(string),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute
                                {
                                    ParameterSetName = "Local"
                                }
                        }));

            parameters.Add(
                "LocalUser",
                new RuntimeDefinedParameter(
                    "LocalUser",
                    typeof(string),
                    new Collection<Attribute>
                    {
                        new ParameterAttribute
                            {
                                ParameterSetName = "Local",
                                Position = 0
                            }
                    }));
            return parameters;
        }

        public static IEnumerable<RuntimeDefinedParameterDictionary> InitializeDefaultDrives()
        {
            var parameters = CreateParameters();
            // Need something set, otherwise it won't return a value
            parameters["LocalGpo"].Value = "unused";

            parameters["Name"] = new RuntimeDefinedParameter { Name = "Name", Value = "LocalGpo" };
            yield return parameters;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "parameters")]
        public LocalGpo(RuntimeDefinedParameterDictionary parameters)
        {
        }

        public object GetUserType()
        {
            return GpoType.LocalGpo;
        }

        public object GetMachineType()
        {
            return GpoType.LocalGpo;
        }

        public object GetUserGpo()
        {
            return string.Empty;
        }

        public object GetMachineGpo()
        {
            return string.Empty;
        }
    }
}
