/*
 * Describes an attribute read from a registry value by holding its phase, value name and value
 * kind. SaveAttribute writes these as the path, valueName and valueType parameters of the
 * attribute's input at index 1. The path is stored as an expression rather than fixed text, so it
 * can take in the current session number when it is evaluated.
 */
using System;
using Microsoft.Win32;
using Obrotro.GroupPolicy.Filters.Resources;
using Expr = Obrotro.GroupPolicy.Filters.Expr;

namespace Obrotro.GroupPolicy.Filters.AttributeTypes
{
    internal class RegistryAttributeType : IAttribute
    {
        private Phase _phase;
        private RegistryValueKind _registryType;

        /// <summary>
        /// Defaults the value kind to String.
        /// </summary>
        public RegistryAttributeType(Phase phase, string name) : this(phase, RegistryValueKind.String, name)
        {
        }
        
        public RegistryAttributeType(Phase phase, RegistryValueKind type, string name)
        {
            _phase = phase;
            AttributeName = name;
            _registryType = type;
        }

        public string AttributeType
        {
            get { return "RegistryAttributeType"; }
        }

        public string AttributeName { get; private set; }
   
        public void SaveAttribute(ScriptingLib.IGPFAttribute attr)
        {
            using (Utilities.ComDisposer d = new Utilities.ComDisposer())
            {
                ScriptingLib.IGPFInput input = d.Add(d.Add(attr.Inputs)[1]);

                ScriptingLib.IGPFParameter path = d.Add(input.CreateParameter("path"));
                ScriptingLib.IGPFParameter name = d.Add(input.CreateParameter("valueName"));
                ScriptingLib.IGPFParameter datatype = d.Add(input.CreateParameter("valueType"));

                Expr.FAString session = Expr.LiteralString(@"Software\\Policies\\Obrotro\\");

                // Every phase except Computer gets a segment with the current session number
                // between the base key and the Evidence key, so the path differs from one session
                // to another.
                if (_phase != Phase.Computer)
                {
                    session = Expr.Concat(session, Expr.IntToString(Expr.CurrentSession()), @"\\");
                }

                session = Expr.Concat(session, "Evidence");

                path.SetExpression(session.Value);
                name.SetStringValue(AttributeName);
                // Stored as the numeric RegistryValueKind value, for example 4 for DWord and 7 for
                // MultiString.
                datatype.SetIntegerValue((int)_registryType);
            }
        }
    }
}
