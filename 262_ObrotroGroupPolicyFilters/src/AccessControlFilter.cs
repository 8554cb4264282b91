/*
 * Builds a filter that tests three registry values: a DWord that must be nonzero, a string matched
 * against a farm pattern, and a multistring that must contain a condition. The public constructor
 * turns cmdlet parameters into ConnectionType, AccessGatewayFarm and AccessCondition in the
 * property bag, and every other member reads them from there. Validate checks those values before
 * the bag commits. Expression builds the registry test, which is negated in Deny mode. Matches and
 * Overlaps treat the stored farm and condition as wildcard patterns, and DataProperties names the
 * same three properties so the base class serializes them.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Filters.Views;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Expr = Obrotro.GroupPolicy.Filters.Expr;
using Microsoft.Win32;

namespace Obrotro.GroupPolicy.Filters
{
    [Filter("AccessControl", typeof(AccessControlParameters),
        typeof(AccessControlFilterEdit), typeof(AccessControlFilterEdit), "1.0", "P=XA;P=XD",
        new[] { Phase.User }, HelpFileName = @"New-Item-AccessControlFilter.xml")]
    public class AccessControlFilter : ValueBasedFilter
    {
        // Registry value names, read by Expression and registered by GetAttributes; both must use
        // the same names for the evaluated expression to find data.
        private const string InUseValue = "AGInUse";
        private const string FarmValue = "AGFarm";
        private const string ConditionValue = "AGTags";

        // Without the switch, a missing or empty farm or condition becomes "*", which Validate and
        // Expression treat as matching anything. With the switch, farm and condition must be
        // omitted or be patterns that match the empty string: farm "Farm1" throws, while "*" is
        // accepted and then dropped, since no farm is stored in that branch.
        public AccessControlFilter(TransactionalPropertyBag propertyBag, AccessControlParameters param)
            : base(propertyBag)
        {
            if (param.WithoutAccessGateway.IsPresent)
            {
                ConnectionType = AccessControlConnectionType.WithoutAccessGateway;
                if (!IsEmpty(param.AccessGatewayFarm) || !IsEmpty(param.AccessCondition))
                {
                    throw new InvalidOperationException(Strings.AccessControlErrorNoAG);
                }
            }
            else
            {
                ConnectionType = AccessControlConnectionType.WithAccessGateway;
                AccessGatewayFarm = string.IsNullOrEmpty(param.AccessGatewayFarm) ? "*" : param.AccessGatewayFarm;
                AccessCondition = string.IsNullOrEmpty(param.AccessCondition) ? "*" : param.AccessCondition;
            }
        }

        // Used only by Clone: it takes an already copied bag as it stands and skips the parameter
        // checks done by the public constructor.
        private AccessControlFilter(TransactionalPropertyBag propertyBag)
            : base(propertyBag)
        {
        }

        // Stored under a bag key equal to the property name, which Deserialize relies on when it
        // writes keys taken from serialized property names.
        public AccessControlConnectionType ConnectionType
        {
            get { return PropertyBag.Get<AccessControlConnectionType>("ConnectionType"); }
            set { PropertyBag.Set<AccessControlConnectionType>("ConnectionType", value); }
        }

        public string AccessGatewayFarm
        {
            get { return PropertyBag.Get<string>("AccessGatewayFarm"); }
            set { PropertyBag.Set<string>("AccessGatewayFarm", value); }
        }

        public string AccessCondition
        {
            get { return PropertyBag.Get<string>("AccessCondition"); }
            set { PropertyBag.Set<string>("AccessCondition", value); }
        }

        // Runs before the bag commits, through the base class Preparing handler. A value other
        // than "*" must be non-empty and contain no "*", so "*" is the only wildcard form: "Farm*"
        // is rejected while "FarmA" passes. Without-gateway filters skip these checks.
        public override void Validate()
        {
            if (!IsWithout)
            {
                if (!AccessGatewayFarm.Equals("*", StringComparison.Ordinal))
                {
                    if (AccessGatewayFarm.Length <= 0 || AccessGatewayFarm.Contains("*"))
                    {
                        throw new InvalidOperationException(Strings.AccessControlErrorFarmNameInvalid);
                    }
                }

                if (!AccessCondition.Equals("*", StringComparison.Ordinal))
                {
                    if (AccessCondition.Length <= 0 || AccessCondition.Contains("*"))
                    {
                        throw new InvalidOperationException(Strings.AccessControlErrorConditionInvalid);
                    }
                }
            }

            base.Validate();
        }

        // Computed from the other properties for display, so the setter always throws.
        public override string FilterValue
        {
            get
            {
                return IsWithout ? Strings.AccessControlWithoutAG : Strings.AccessControlSummary(AccessGatewayFarm, AccessCondition);
            }

            set
            {
                throw new InvalidOperationException();
            }
        }

        // The value kinds match how Expression reads them: the first value as a number compared
        // with 0, the farm as a string and the condition as a multistring.
        internal override IEnumerable<AttributeTypes.IAttribute> GetAttributes(Phase phase)
        {
            return new AttributeTypes.IAttribute[] {
                new RegistryAttributeType(phase, RegistryValueKind.DWord, InUseValue),
                new RegistryAttributeType(phase, RegistryValueKind.String, FarmValue),
                new RegistryAttributeType(phase, RegistryValueKind.MultiString, ConditionValue)
            };
        }

        public override string Synopsis
        {
            get
            {
                return Strings.AccessControlSynopsis(LocalizedMode, FilterValue);
            }
        }

        // Without a gateway, the test passes when the DWord value is missing or 0. With one, all
        // three values must exist and the DWord must be nonzero, and the farm and condition checks
        // are added. Deny wraps the whole result in Not, so a Deny-mode without-gateway filter
        // passes only when the DWord exists and is nonzero.
        public override string Expression()
        {
            Expr.FABoolean expression;

            if (IsWithout)
            {
                expression = Expr.Or(
                        Expr.Not(Expr.RegistryValueExists(InUseValue)),
                        Expr.Equal(Expr.RegistryValue(InUseValue), 0));
            }
            else
            {
                List<Expr.FABoolean> pieces = new List<Expr.FABoolean>()
                {
                    Expr.RegistryValueExists(InUseValue),
                    Expr.RegistryValueExists(FarmValue),
                    Expr.RegistryValueExists(ConditionValue),
                    Expr.Not(Expr.Equal(Expr.RegistryValue(InUseValue), 0))
                };

                // add other parts if they are non-trivial
                if (!FarmValue.Equals("*", StringComparison.Ordinal))
                {
                    // The stored farm is the wildcard pattern, and the registry string is the text
                    // tested against it.
                    pieces.Add(Expr.WildcardMatch(AccessGatewayFarm, Expr.RegistryValue(FarmValue)));
                }

                if (!AccessCondition.Equals("*", StringComparison.Ordinal))
                {
                    // Requires the condition text to appear in the registry multistring; this
                    // check is skipped when the condition is "*".
                    pieces.Add(Expr.IsStringInMultistring(Expr.RegistryValue(ConditionValue), AccessCondition, true));
                }

                expression = Expr.And(pieces.ToArray());
            }

            if (Mode == Mode.Deny)
            {
                expression = Expr.Not(expression);
            }

            return expression.Value;
        }

        // The without-gateway description carries a nested token in place of farm and condition,
        // because neither is stored in that case.
        public override String DescriptionToken()
        {
            if (!IsWithout)
            {
                return FilterStringTable.Tokenize(
                    "AccessControlDescriptionWith",
                    new[] { ModeToken, AccessGatewayFarm, AccessCondition });
            }
            else
            {
                return FilterStringTable.Tokenize(
                    "AccessControlDescriptionWithout", 
                    new[] { ModeToken, FilterStringTable.Tokenize("AccessControlWithoutAG")});
            }
        }

        // The resource key joins the connection kind and the mode, for example
        // "AccessControlReportingWithDeny" or "AccessControlReportingWithoutAllow".
        public override string ReportingDescriptionToken()
        {
            if (!IsWithout)
            {
                return FilterStringTable.Tokenize(
                    "AccessControlReportingWith" + Mode.ToString(),
                    AccessGatewayFarm, AccessCondition);
            }
            else
            {
                return FilterStringTable.Tokenize(
                    "AccessControlReportingWithout" + Mode.ToString());
            }
        }

        public override String ResultTokenModifier()
        {
            return IsWithout ? "Without" : "With";
        }

        // Yields nothing for a without-gateway filter and otherwise yields farm and then
        // condition, in step with the "With" modifier from ResultTokenModifier.
        public override IEnumerable<String> ResultTokenArguments()
        {
            if (!IsWithout)
            {
                yield return AccessGatewayFarm;
                yield return AccessCondition;
            }
        }

        // These names must equal property names exactly, because the base class looks them up by
        // reflection to serialize them.
        protected override IEnumerable<string> DataProperties
        {
            get
            {
                return new string[]
                {
                    "ConnectionType",
                    "AccessGatewayFarm",
                    "AccessCondition"
                };
            }
        }

        // The stored farm and condition act as wildcard patterns against the search text, so farm
        // "Farm*" matches a search of "FarmA". Without-gateway filters never match, because they
        // hold no farm or condition.
        public override bool Matches(string search)
        {
            if (IsWithout)
            {
                return false;
            }

            WildcardPattern test;
            if (!string.IsNullOrEmpty(AccessGatewayFarm))
            {
                test = new WildcardPattern(AccessGatewayFarm);
                if (test.IsMatch(search))
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(AccessCondition))
            {
                test = new WildcardPattern(AccessCondition);
                if (test.IsMatch(search))
                {
                    return true;
                }
            }

            return false;
        }

        // Filters overlap only when both are access control filters with the same connection type.
        // Without-gateway pairs then always overlap. Otherwise the farms must match in at least
        // one direction, each used as a pattern against the other's text, and the conditions must
        // match the same way: "Farm*" and "FarmA" overlap because "Farm*" matches "FarmA".
        public override bool Overlaps(IFilter other)
        {
            AccessControlFilter filter = other as AccessControlFilter;
            if (filter == null)
            {
                return false;
            }

            if (filter.ConnectionType != ConnectionType)
            {
                return false;
            }

            if (IsWithout)
            {
                return true;
            }

            WildcardPattern ours, theirs;
            ours = new WildcardPattern(AccessGatewayFarm);
            theirs = new WildcardPattern(filter.AccessGatewayFarm);
            if (!ours.IsMatch(filter.AccessGatewayFarm) && !theirs.IsMatch(AccessGatewayFarm))
            {
                return false;
            }

            ours = new WildcardPattern(AccessCondition);
            theirs = new WildcardPattern(filter.AccessCondition);
            return ours.IsMatch(filter.AccessCondition) || theirs.IsMatch(AccessCondition);
        }

        public override IFilter Clone()
        {
            return new AccessControlFilter(CopyPropertyBag());
        }

        private bool IsWithout
        {
            get { return (ConnectionType == AccessControlConnectionType.WithoutAccessGateway); }
        }

        // True for null, for empty, or for a pattern that matches the empty string, such as "*".
        private static bool IsEmpty(string pattern)
        {
            return string.IsNullOrEmpty(pattern) || new WildcardPattern(pattern).IsMatch(string.Empty);
        }
    }

    /// <summary>
    /// Cmdlet parameters for this filter; farm and condition can also be passed by position or by
    /// the aliases farm and condition.
    /// </summary>
    public class AccessControlParameters
    {
        [Parameter]
        public SwitchParameter WithoutAccessGateway { get; set; }

        [Parameter(Position = 10)]
        [Alias("farm")]
        public string AccessGatewayFarm { get; set; }

        [Parameter(Position = 11)]
        [Alias("condition")]
        public string AccessCondition { get; set; }
    }
}
