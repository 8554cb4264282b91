using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Class Expression provides all functions needed to evaluate the 
    /// conditions for requires and supercedes elements in the XML 
    /// install command file.  It can also be used by the engine
    /// to evaluate if conditions within elements.
    /// <para>Members of this class are not thread safe.</para>
    /// </summary>
    public static class Expression
    {
        /// <summary>
        /// Engine must be set before any condition or string containing a [key] is evaluated. Its
        /// PropertyStore is read on every lookup.
        /// </summary>
        public static IVelbeliaEngine Engine { get; set; }

        /// <summary>
        /// Resolves one trimmed symbol. "[key]" yields the stored value, or "" when the key is
        /// absent, so an unset property compares equal to "\"\"". "$(var.…)" and "$(env.…)" are
        /// only checked for a closing ")" and yield null. Any other form throws.
        /// </summary>
        public static object EvaluateSymbol(string symbol)
        {
            object result = null;
            StringBuilder sb = new StringBuilder();

            symbol = symbol.Trim();

            if (symbol.StartsWith("[", StringComparison.Ordinal))
            {
                // this must be an engine property symbol
                if (!symbol.EndsWith("]", StringComparison.Ordinal))
                {
                    sb.AppendLine("Expression:  Invalid symbol, missing a closing ] character.");
                    sb.Append("\tSymbol:  ");
                    sb.AppendLine(symbol);

                    throw new VelbeliaException(sb.ToString());
                }

                // skip the opening [ and closing ]
                string key = symbol.Substring(1, symbol.Length - 2);

                // Only "[]" gives an empty key. The key is not trimmed, so "[ ]" looks up a single
                // space.
                if (string.IsNullOrEmpty(key))
                {
                    sb.AppendLine("Expression:  Invalid symbol, key is empty or null string.");
                    sb.Append("\tSymbol:  ");
                    sb.AppendLine(symbol);
                    throw new VelbeliaException(sb.ToString());
                }

                if (Engine.PropertyStore.ContainsKey(key))
                {
                    result = Engine.PropertyStore[key];
                }
                else
                {
                    result = string.Empty;
                }
            }
            else if (symbol.StartsWith("$(var.", StringComparison.Ordinal))
            {
                // this must be a MSI property
                if (!symbol.EndsWith(")", StringComparison.Ordinal))
                {
                    sb.AppendLine("Expression:  Invalid symbol, missing a closing ) character.");
                    sb.Append("\tSymbol:  ");
                    sb.AppendLine(symbol);
                    throw new VelbeliaException(sb.ToString());
                }                                
            }
            else if (symbol.StartsWith("$(env.", StringComparison.Ordinal))
            {
                // this must be a MSI property                
                if (!symbol.EndsWith(")", StringComparison.Ordinal))
                {
                    sb.AppendLine("Expression:  Invalid symbol, missing a closing ) character.");
                    sb.Append("\tSymbol:  ");
                    sb.AppendLine(symbol);
                    throw new VelbeliaException(sb.ToString());
                }                
            }
            else
            {
                sb.AppendLine("Expression:  This is not a recognized symbol.");
                sb.Append("\tSymbol:  ");
                sb.AppendLine(symbol);
                throw new VelbeliaException(sb.ToString());
            }

            return result;
        }

        /// <summary>
        /// The first character picks the type. A quoted value becomes a string without its quotes
        /// ("\"abc\"" gives abc). "$(" or "[" goes through EvaluateSymbol. Otherwise int is tried
        /// before bool, so "10" is int 10 and "True" or "false" is a bool. Anything else throws.
        /// </summary>
        internal static object EvaluateValue(string value)
        {
            object result = null;
            StringBuilder sb = new StringBuilder();

            value = value.Trim();

            if (value.StartsWith("\"", StringComparison.Ordinal))
            {
                if (!value.EndsWith("\"", StringComparison.Ordinal))
                {
                    sb.AppendLine("Expression:  Invalid value, missing a closing \" character.");
                    sb.Append("\tValue:  ");
                    sb.AppendLine(value);
                    throw new VelbeliaException(sb.ToString());
                }

                // Only the outer quotes are removed. Quotes inside are kept, and nothing is
                // unescaped.
                result = value.Substring(1, value.Length - 2);
            }
            else if (value.StartsWith("$(", StringComparison.Ordinal) || value.StartsWith("[", StringComparison.Ordinal))
            {
                result = EvaluateSymbol(value);
            }
            else
            {
                int i;
                if (int.TryParse(value, out i))
                {
                    result = i;
                }
                else
                {
                    bool b;
                    if (bool.TryParse(value, out b))
                    {
                        result = b;
                    }
                    else
                    {
                        sb.AppendLine("Expression:  Invalid value, not an integer.");
                        sb.Append("\tValue:  ");
                        sb.AppendLine(value);
                        throw new VelbeliaException(sb.ToString());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Algorithm:  EvaluateTerm
        /// Inputs:  string term
        /// Outputs:  bool result
        /// </summary>
        internal static bool EvaluateTerm(string term)
        {
            bool result = false;
            StringBuilder sb = new StringBuilder();
            // The operators are the literal texts "&lt;" and "&gt;" as they appear in the
            // condition string, so a raw < or > is not an operator. The named group makes Split
            // return the operator as the middle token.
            Regex relationalOpRegex = new Regex(@"(?<operation>&lt;&gt;|&lt;=|&gt;=|&gt;|&lt;|=){1}");

            term = term.Trim();

            // 
            // Note:  in the regex pattern above, the order of the operations listed for the
            // expression[...] are significant.  If, for example, '&lt;' is listed
            // before '&lt;&gt;', then the regex engine will match the first '&lt;'
            // character in '&lt;&gt;' before it tries to match '&lt;&gt;'.  So, be
            // sure to use a sequence like '&lt;&gt;|&lt;=|&gt;=|&gt;|&lt;|=' as we
            // do above, where the two character operations are before the single
            // character operations.
            //
            if (term.StartsWith("(", StringComparison.Ordinal))
            {
                // then this term should end with a closing bracket
                if (!term.EndsWith(")", StringComparison.Ordinal))
                {
                    sb.AppendLine("Expression:  Invalid term, missing a closing ) character.");
                    sb.Append("\tTerm:  ");
                    sb.AppendLine(term);
                    throw new VelbeliaException(sb.ToString());
                }

                // get rid of opening/closing brackets
                string localExpr = term.Substring(1, term.Length - 2).Trim();

                result = EvaluateExpression(localExpr);
            }
            else if (relationalOpRegex.IsMatch(term))
            {
                // The three term tokens are term, relational operator, term.
                // split the relational statement on the relational operator,
                // and the three will be term token, rel operator, term token
                string[] exprTokens = relationalOpRegex.Split(term);

                if (exprTokens.Length != 3)
                {
                    sb.AppendLine("Expression:  Invalid term, incorrect number of term tokens.");
                    sb.Append("\tTerm:  ");
                    sb.AppendLine(term);
                    for (int i = 0; i < exprTokens.Length; i++)
                    {
                        sb.Append("\tToken ");
                        sb.Append(i);
                        sb.Append(":  ");
                        sb.AppendLine(exprTokens[i]);
                    }
                    throw new VelbeliaException(sb.ToString());
                }

                // Both sides are evaluated before the operator is examined, so an invalid value
                // throws even under "=".
                object left = EvaluateValue(exprTokens[0]);
                object right = EvaluateValue(exprTokens[2]);

                switch (exprTokens[1])
                {
                    case "&lt;&gt;":
                        result = !object.Equals(left, right);
                        break;
                    case "&lt;=":
                        // Ordering operators need two strings, compared with the current culture,
                        // or two ints. Mixed types or bools throw.
                        if (left is string && right is string)
                        {
                            int compareResult = string.Compare(left as string, right as string, StringComparison.CurrentCulture);
                            result = compareResult <= 0;
                        }
                        else if (left is int && right is int)
                        {
                            result = (int)left <= (int)right;
                        }
                        else
                        {
                            sb.AppendLine("Expression:  Invalid term, invalid operation.");
                            sb.Append("\tOperation:  ");
                            sb.AppendLine(term);
                            throw new VelbeliaException(sb.ToString());
                        }
                        break;
                    case "&gt;=":
                        if (left is string && right is string)
                        {
                            int compareResult = string.Compare(left as string, right as string, StringComparison.CurrentCulture);
                            result = compareResult >= 0;
                        }
                        else if (left is int && right is int)
                        {
                            result = (int)left >= (int)right;
                        }
                        else
                        {
                            sb.AppendLine("Expression:  Invalid term, invalid operation.");
                            sb.Append("\tOperation:  ");
                            sb.AppendLine(term);
                            throw new VelbeliaException(sb.ToString());
                        }
                        break;
                    case "&gt;":
                        if (left is string && right is string)
                        {
                            int compareResult = string.Compare(left as string, right as string, StringComparison.CurrentCulture);
                            result = compareResult > 0;
                        }
                        else if (left is int && right is int)
                        {
                            result = (int)left > (int)right;
                        }
                        else
                        {
                            sb.AppendLine("Expression:  Invalid term, invalid operation.");
                            sb.Append("\tOperation:  ");
                            sb.AppendLine(term);
                            throw new VelbeliaException(sb.ToString());
                        }
                        break;
                    case "&lt;":
                        if (left is string && right is string)
                        {
                            int compareResult = string.Compare(left as string, right as string, StringComparison.CurrentCulture);
                            result = compareResult < 0;
                        }
                        else if (left is int && right is int)
                        {
                            result = (int)left < (int)right;
                        }
                        else
                        {
                            sb.AppendLine("Expression:  Invalid term, invalid operation.");
                            sb.Append("\tOperation:  ");
                            sb.AppendLine(term);
                            throw new VelbeliaException(sb.ToString());
                        }
                        break;
                    case "=":
                        // Equality is type-sensitive. Int 3 does not equal string "3".
                        result = object.Equals(left, right);
                        break;
                    default:
                        sb.AppendLine("Expression:  Invalid term, unrecognized operation.");
                        sb.Append("\tTerm:  ");
                        sb.AppendLine(term);
                        throw new VelbeliaException(sb.ToString());
                }
            }
            else
            {
                // A bare value is true when it is a non-empty string or a non-zero int. A null is
                // false, and a bool such as a bare "true" throws.
                object val = EvaluateValue(term);

                if (val == null)
                {
                    result = false;
                }
                else if (val is string)
                {
                    result = !string.IsNullOrEmpty(val as string);
                }
                else if (val is int)
                {
                    result = (int)val != 0;
                }
                else
                {
                    sb.AppendLine("Expression:  Invalid term, unrecognized value type.");
                    sb.Append("\tTerm:  ");
                    sb.AppendLine(term);
                    throw new VelbeliaException(sb.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Not applies to a single term. Substring(3) drops "Not" and the rest goes to
        /// EvaluateTerm, so a second Not must be parenthesized. "Not(Not(x))" works; "Not Not x"
        /// throws.
        /// </summary>
        internal static bool EvaluateBooleanFactor(string booleanFactor)
        {
            bool result = false;

            booleanFactor = booleanFactor.Trim();

            // Are we evaluating a negation, i.e. Not(Not (...))
            if (booleanFactor.StartsWith("Not(", StringComparison.Ordinal) || booleanFactor.StartsWith("Not ", StringComparison.Ordinal))
            {
                string localExpr = booleanFactor.Substring(3).Trim();
                result = !EvaluateTerm(localExpr);
            }
            else
            {
                string localExpr = booleanFactor;
                result = EvaluateTerm(localExpr);
            }

            return result;
        }

        /// <summary>
        /// The term is split at the leftmost And outside parentheses. The right side recurses, so
        /// "a And b And c" is a &amp;&amp; (b &amp;&amp; c). Because &amp;&amp; short-circuits, a
        /// false left side leaves the right side unevaluated and its errors unraised.
        /// </summary>
        internal static bool EvaluateBooleanTerm(string booleanTerm)
        {
            bool result = false;
            bool andFound = false;
            int andPos = 0;
            int andEndPos = 0;

            booleanTerm = booleanTerm.Trim();

            // let's look for an and, keeping in mind brackets
            int i = 0;
            int braceCount = 0;
            for (; i < booleanTerm.Length; i++)
            {
                switch (booleanTerm[i])
                {
                    case '(':
                        braceCount++;
                        break;
                    case ')':
                        braceCount--;
                        break;
                    default:
                        if (braceCount == 0)
                        {
                            string substring = booleanTerm.Substring(i);

                            if (substring.StartsWith("And ", StringComparison.Ordinal) || substring.StartsWith("And(", StringComparison.Ordinal))
                            {
                                andPos = i;
                                // Adding 3 skips "And". The right side starts at the following
                                // space or "(".
                                andEndPos = i + 3;
                                andFound = true;
                            }
                        }
                        break;
                }

                if (andFound)
                {
                    break;
                }
            } // we've found the 'and' or we're at the end of the term

            if (andFound)
            {
                string leftSide = booleanTerm.Substring(0, andPos);
                string rightSide = booleanTerm.Substring(andEndPos);
                result = EvaluateBooleanFactor(leftSide) && EvaluateBooleanTerm(rightSide);
            }
            else
            {
                result = EvaluateBooleanFactor(booleanTerm);
            }

            return result;
        }

        /// <summary>
        /// Algorithm:  EvaluateExpression
        /// Inputs:  string expression
        /// Outputs:  bool result
        /// </summary>
        internal static bool EvaluateExpression(string expression)
        {
            bool result = false;
            bool orFound = false;
            int orPos = 0;
            int orEndPos = 0;

            expression = expression.Trim();

            // let's look for an or, keeping in mind bracing
            int i = 0;
            int braceCount = 0;
            for (; i < expression.Length; i++)
            {
                switch (expression[i])
                {
                    case '(':
                        braceCount++;
                        break;
                    case ')':
                        braceCount--;
                        break;
                    default:
                        if (braceCount == 0)
                        {
                            string substring = expression.Substring(i);

                            if (substring.StartsWith("Or ", StringComparison.Ordinal) || substring.StartsWith("Or(", StringComparison.Ordinal))
                            {
                                orPos = i;
                                // Adding 2 skips "Or".
                                orEndPos = i + 2;
                                orFound = true;
                            }
                        }
                        break;
                }

                if (orFound)
                {
                    break;
                }
            } // we've found the 'or' or we're at the end of the term

            if (orFound)
            {
                string leftSide = expression.Substring(0, orPos);
                string rightSide = expression.Substring(orEndPos);
                result = EvaluateBooleanTerm(leftSide) || EvaluateExpression(rightSide);
            }
            else
            {
                result = EvaluateBooleanTerm(expression);
            }

            return result;
        }
    
        /// <summary>
        /// Takes a transmittal condition expression string and evaluates it.
        /// <para>This method is thread safe, so long as the static Engine property is set, and the Engine's property store doesn't change
        /// during the call to this method.</para>
        /// </summary>
        /// <param name="condition">The condition to evaluate.</param>
        /// <returns>The result of the expression, true or false.</returns>
        public static bool EvaluateCondition(string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return true;
            }

            bool result = false;

            result = EvaluateExpression(condition);

            VelbeliaLog.Instance.Write(LogCategory.Debug, "Evaluation of condition {0} returned {1}", condition, result.ToString());
            return result;
        }

        /// <summary>
        /// Repeats EvaluateString until a pass leaves the string unchanged, so values that contain
        /// placeholders are expanded too. With A="[B]\bin" and B="C:", "[A]" becomes "[B]\bin",
        /// then "C:\bin", and the next pass changes nothing. Unknown keys stay as "[key]" and do
        /// not change. Properties that refer to each other or to themselves throw.
        /// </summary>
        public static string FullyEvaluateString(string inString)
        {
            string orig = inString;
            string after = EvaluateString(inString);
            int passes = 0;

            while (after != orig)
            {
                // A chain of placeholders is at most as long as the store has keys, and one more
                // pass may only trim, so a string still changing after that refers back to
                // itself. The first pass may only trim, without an engine.
                if (++passes > 1 && passes > Engine.PropertyStore.Count + 1)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "String has properties that refer to themselves: '{0}'", inString);
                    throw new VelbeliaException(message);
                }

                orig = after;
                after = EvaluateString(orig);
            }

            return orig;
        }

        /// <summary>
        /// A single pass. Substituted values are not rescanned, and unknown keys are written back
        /// as "[key]". A "]" with no "[" before it is copied literally. Null or empty input is
        /// returned untrimmed; anything else is trimmed first.
        /// </summary>
        public static string EvaluateString(string inString)
        {
            if (string.IsNullOrEmpty(inString))
            {
                return inString;
            }

            StringBuilder sb = new StringBuilder();
            int pos = 0;
            int start = 0;
            int end = 0;

            inString = inString.Trim();

            // After a trailing "]", pos equals Length. IndexOf accepts that start index and
            // returns -1.
            while (pos <= inString.Length && (start = inString.IndexOf('[', pos)) >= 0)
            {                
                if ((end = inString.IndexOf(']', start)) >= 0)
                {
                    // there is a closing bracket, [ and ] with characters inside
                    sb.Append(inString.Substring(pos, start - pos));
                    pos = end + 1;
                    string key = inString.Substring(start + 1, end - start - 1);

                    // end is the first "]" after the "[", so "[a[b]]" produces the key "a[b" and
                    // throws.
                    if (key.Contains("[") || key.Contains("]"))
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "String has mismatched or nested brackets: '{0}'", inString);
                        throw new VelbeliaException(message);
                    }

                    if (Engine.PropertyStore.ContainsKey(key))
                    {                        
                        // Append(object) writes the value's ToString(). A null value appends
                        // nothing.
                        sb.Append(Engine.PropertyStore[key]);
                    }
                    else
                    {
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "[{0}]", key));
                    }                    
                }
                else
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "Missing a closing bracket: '{0}'", inString);
                    throw new VelbeliaException(message);
                }
            } // no more brackets

            if (pos < inString.Length)
            {
                sb.Append(inString.Substring(pos));
            }

            return sb.ToString();
        }
    }
}
