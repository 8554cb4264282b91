/*
 * Builds filter expressions as text instead of evaluating them. Each static method joins its
 * operands' text into a call string and returns a typed wrapper holding that string. Wrappers
 * return their Value from ToString, so string concatenation embeds a nested expression verbatim.
 * Implicit conversions turn C# bools, ints, strings and byte arrays into literal expressions, and
 * turn a byte-array expression into an integer or string conversion call. Callers nest these calls
 * and read the outermost Value.
 */
using System.Globalization;
using System.Linq;
namespace Obrotro.GroupPolicy.Filters
{
    #region Abstract Syntax Tree for Templates Filterscripts expressions
    #pragma warning disable 1591

    internal static class Expr
    {
        #region Obrotro.Policy.Templates Methods
        
        public static FABoolean WildcardMatch(FAString pattern, FAString str)
        {
            // Concatenating the operands calls their ToString, which returns the stored expression
            // text, so nested calls appear unchanged inside this call's text.
            return new FABoolean("Obrotro.Policy.Templates:WildcardMatch( " + pattern +", " + str + " )");
        }

        public static FABoolean IsStringInMultistring(FAByteArray multistring, FAString pattern, FABoolean caseSensitive)
        {
            return new FABoolean("Obrotro.Policy.Templates:IsStringInMultiString( " + multistring + ", " + pattern + ", " + caseSensitive + " )");
        }

        public static FABoolean IsIpInRange(FAString ip, FAByteArray start, FAByteArray end)
        {
            return new FABoolean("Obrotro.Policy.Templates:IsIpInRange( " + ip + ", " + start + ", " + end + " )");
        }

        public static FABoolean CheckOUMembership(FAString dn)
        {
            return new FABoolean("Obrotro.Policy.Templates:CheckOUMembership( " + dn + " )");
        }

        public static FABoolean CheckSidMembership(FAByteArray sid)
        {
            return new FABoolean("Obrotro.Policy.Templates:CheckSidMembership( " + sid + " )");
        }

        public static FAInteger CurrentSession()
        {
            return new FAInteger("Obrotro.Policy.Templates:CurrentSession()");
        }

        public static FAInteger CseVersion()
        {
            return new FAInteger("Obrotro.Policy.Templates:CseVersion()");
        }

        public static FABoolean RegistryValueExists(string name)
        {
            // The name goes into the text unquoted and unescaped; for example, name "Foo" yields
            // "$Foo.isValid".
            return new FABoolean("$" + name + ".isValid");
        }

        public static FAByteArray RegistryValue(string name)
        {
            // Same naming scheme as RegistryValueExists, with the ".value" suffix; "Foo" yields
            // "$Foo.value".
            return new FAByteArray("$" + name + ".value");
        }

        #endregion

        #region SelbeVel.GroupPolicyFramework.FunctionTypes Methods

        public static FAString IntToString(FAInteger integer)
        {
            return new FAString("SelbeVel.GroupPolicyFramework.FunctionTypes:IntToString(" + integer + ")");
        }

        public static FAString ByteArrayToString(FAByteArray byteArray)
        {
            return new FAString("SelbeVel.GroupPolicyFramework.FunctionTypes:ByteArrayToString(" + byteArray + ")");
        }

        public static FAInteger ByteArrayToInt(FAByteArray byteArray)
        {
            return new FAInteger("SelbeVel.GroupPolicyFramework.FunctionTypes:ByteArrayToInt(" + byteArray + ")");
        }

        #endregion

        #region Boolean methods

        public static FABoolean Equal(FAString lhs, FAString rhs)
        {
            return new FABoolean("Equal( " + lhs + ", " + rhs + " )");
        }

        public static FABoolean Equal(FAInteger lhs, FAInteger rhs)
        {
            return new FABoolean("Equal( " + lhs + ", " + rhs + " )");
        }

        public static FABoolean GreaterThan(FAInteger lhs, FAInteger rhs)
        {
            return new FABoolean("GreaterThan( " + lhs + ", " + rhs + " )");
        }

        public static FABoolean And(params FABoolean[] operands)
        {
            // Operands are joined with ", " between them; for example, true and x give "And( true,
            // x )", and no operands give "And(  )".
            return new FABoolean("And( " + string.Join(", ", operands.Select(o => o.Value).ToArray()) + " )");
        }

        public static FABoolean Or(params FABoolean[] operands)
        {
            return new FABoolean("Or( " + string.Join(", ", operands.Select(o => o.Value).ToArray()) + " )");
        }

        public static FABoolean Not(FABoolean expression)
        {
            return new FABoolean("Not( " + expression + " )");
        }

        #endregion

        #region Misc operators

        public static FAString Concat(params FAString[] operands)
        {
            // Produces infix text rather than a function call: "a" and "b" give "\"a\" + \"b\"". A
            // single operand returns its own text, and no operands return an empty string.
            return new FAString(string.Join(" + ", operands.Select(o => o.Value).ToArray()));
        }

        #endregion

        #region Datatype creators

        public static FAString LiteralString(string str)
        {
            // The text is wrapped in double quotes as given; for example, abc becomes "abc" with
            // the quotes included.
            return new FAString("\"" + str + "\"");
        }

        public static FAInteger LiteralInteger(int integer)
        {
            // Invariant culture keeps the digits independent of the current culture's number
            // formatting; for example, 42 always yields "42".
            return new FAInteger(integer.ToString(CultureInfo.InvariantCulture));
        }

        public static FAByteArray LiteralByteArray(byte[] array)
        {
            // Bytes become base64 inside square brackets; for example, {1, 2, 3} yields "[AQID]".
            return new FAByteArray("[" + System.Convert.ToBase64String(array) + "]");
        }

        #endregion

        #region Literal Types

        /// <summary>
        /// Base of all expression wrappers; only subclass constructors set Value, and ToString
        /// returning it is what lets the builder methods concatenate operands directly.
        /// </summary>
        internal class FAType
        {
            public string Value { get; protected set; }
            public override string ToString()
            {
                return Value;
            }
        }

        internal class FABoolean : FAType
        {
            public FABoolean(string value)
            {
                Value = value;
            }

            public static implicit operator FABoolean(bool b)
            {
                // Maps C# bool to the lowercase literals true and false.
                return new FABoolean(b ? "true" : "false");
            }
        }

        internal class FAInteger : FAType
        {
            public FAInteger(string value)
            {
                Value = value;
            }

            public static implicit operator FAInteger(int i)
            {
                return Expr.LiteralInteger(i);
            }

            /// <summary>
            /// Wraps the array in a ByteArrayToInt call, so GreaterThan(RegistryValue("X"), 1)
            /// produces "GreaterThan(
            /// SelbeVel.GroupPolicyFramework.FunctionTypes:ByteArrayToInt($X.value), 1 )".
            /// </summary>
            public static implicit operator FAInteger(FAByteArray array)
            {
                return Expr.ByteArrayToInt(array);
            }
        }

        internal class FAByteArray : FAType
        {
            public FAByteArray(string value)
            {
                Value = value;
            }
            // Literal creator
            public static implicit operator FAByteArray(byte[] array)
            {
                // Lets a raw byte[] be passed wherever an FAByteArray is expected, becoming a
                // base64 literal.
                return Expr.LiteralByteArray(array);
            }
        }

        internal class FAString : FAType
        {
            public FAString(string value)
            {
                Value = value;
            }

            public static implicit operator FAString(string str)
            {
                // A plain C# string becomes a quoted literal, not raw expression text; to pass
                // expression text, construct FAString directly.
                return Expr.LiteralString(str);
            }
            public static implicit operator FAString(FAByteArray array)
            {
                // Wraps the array in a ByteArrayToString call, so a registry value can be passed
                // to string comparisons such as Equal or WildcardMatch.
                return Expr.ByteArrayToString(array);
            }
        }

        #endregion
    }

    #pragma warning restore 1591
    #endregion
}
