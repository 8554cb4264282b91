// Stand-in for a parameter of an input (ScriptingLib): a value of one of the value types (a
// string, a boolean, a number, which enumerations are stored as, or a list of strings as UTF-16
// bytes with NUL separators), or an expression.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ScriptingLib
{
    public class GPFParameter : IGPFParameter, IGPFNamed
    {
        internal GPFParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public GPFParameterValueType ValueType { get; private set; }

        public string Expression { get; private set; }

        public void SetValue(GPFParameterValueType type, object value)
        {
            ValueType = type;
            Expression = null;
            switch (type)
            {
                case GPFParameterValueType.gpfsvComplex:
                    Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;
                case GPFParameterValueType.gpfsvBoolean:
                    Value = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    break;
                case GPFParameterValueType.gpfsvSingleLineStringArray:
                    Value = (byte[])value;
                    break;
                default:
                    Value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    break;
            }
        }

        public void SetExpression(string expression)
        {
            Value = null;
            Expression = expression;
        }

        public void SetStringValue(string value)
        {
            SetValue(GPFParameterValueType.gpfsvString, value);
        }

        public void SetIntegerValue(int value)
        {
            SetValue(GPFParameterValueType.gpfsvComplex, value);
        }

        internal XElement Write()
        {
            if (Expression != null)
            {
                return new XElement("Parameter", new XAttribute("name", Name), new XAttribute("expression", Expression));
            }

            var text = Value is byte[] ? Convert.ToBase64String((byte[])Value) : Convert.ToString(Value, CultureInfo.InvariantCulture);
            return new XElement("Parameter", new XAttribute("name", Name), new XAttribute("valueType", ValueType.ToString()), text);
        }

        internal static GPFParameter Read(XElement element)
        {
            var parameter = new GPFParameter((string)element.Attribute("name"));
            var expression = (string)element.Attribute("expression");
            if (expression != null)
            {
                parameter.SetExpression(expression);
                return parameter;
            }

            var type = (GPFParameterValueType)Enum.Parse(typeof(GPFParameterValueType), (string)element.Attribute("valueType"));
            parameter.SetValue(type, type == GPFParameterValueType.gpfsvSingleLineStringArray ? (object)Convert.FromBase64String(element.Value) : element.Value);
            return parameter;
        }
    }
}
