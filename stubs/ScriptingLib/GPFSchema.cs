// Stand-in for a schema of the scripting library (ScriptingLib): the property types (enumerations
// among them), administrator setting types and attribute types of one namespace. Schemas are XML:
//   <Schema namespace="Ns">
//     <Enumeration name="E"><MetaData name="..">..</MetaData><Member name="A" value="0"/>..</Enumeration>
//     <AdministratorSettingType name="T"><MetaData name="PHASE">Machine</MetaData>..
//       <Input name="I"><Parameter name="State" type="E"/><Parameter name="Value" type="string"/></Input>
//     </AdministratorSettingType>
//     <AttributeType name="A"><Input name="I"/></AttributeType>
//   </Schema>
// A parameter type is string, bool, int, multistring or the name of an enumeration of the schema.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFSchema : IGPFSchema
    {
        private readonly List<IGPFPropertyType> _propertyTypes = new List<IGPFPropertyType>();
        private readonly List<GPFObjectType> _attributeTypes = new List<GPFObjectType>();
        private readonly List<GPFObjectType> _administratorSettingTypes = new List<GPFObjectType>();

        private GPFSchema(string ns)
        {
            Namespace = ns;
        }

        public string Namespace { get; private set; }

        public IEnumerable PropertyTypes
        {
            get { return _propertyTypes; }
        }

        public IEnumerable AttributeTypes
        {
            get { return _attributeTypes; }
        }

        public IEnumerable AdministratorSettingTypes
        {
            get { return _administratorSettingTypes; }
        }

        internal static GPFSchema Read(XElement root)
        {
            var schema = new GPFSchema((string)root.Attribute("namespace"));
            foreach (var e in root.Elements("Enumeration"))
            {
                schema._propertyTypes.Add(GPFEnumerationType.Read(e));
            }

            foreach (var t in root.Elements("AdministratorSettingType"))
            {
                schema._administratorSettingTypes.Add(GPFObjectType.Read(schema, t));
            }

            foreach (var t in root.Elements("AttributeType"))
            {
                schema._attributeTypes.Add(GPFObjectType.Read(schema, t));
            }

            return schema;
        }

        internal IGPFPropertyType PropertyType(string name)
        {
            switch (name)
            {
                case "string":
                    return new GPFSimplePropertyType(name, GPFPropertyType.string_plt);
                case "bool":
                    return new GPFSimplePropertyType(name, GPFPropertyType.bool_plt);
                case "int":
                    return new GPFSimplePropertyType(name, GPFPropertyType.int_plt);
                case "multistring":
                    return new GPFSimplePropertyType(name, GPFPropertyType.multistring_plt);
            }

            var enumeration = _propertyTypes.FirstOrDefault(p => p.Name == name);
            if (enumeration == null)
            {
                throw new FormatException("Schema " + Namespace + " has no property type " + name + ".");
            }

            return enumeration;
        }
    }
}
