/*
 * Filter with no data of its own beyond the common base properties. Its test reads one registry
 * DWord, and Mode alone decides whether the filter requires that value to be present and nonzero
 * or the opposite. The Filter attribute marks it as a singleton, and Overlaps treats any two
 * instances as overlapping.
 */
using System;
using System.Collections.Generic;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Filters.Views;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Expr = Obrotro.GroupPolicy.Filters.Expr;
using Microsoft.Win32;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// Filters to determine the presence of Branch Repeaters. This filter checks
    /// for the WanScalersPresent registry value.
    /// </summary>
    [Filter("BranchRepeater", typeof(OptionalBooleanParameters),
        typeof(BranchRepeaterFilterEdit), typeof(BranchRepeaterFilterEdit), "1.0", "P=XD,5.2;P=XA,6.5",
        new[] { Phase.User }, IsSingletonFilter = true)]
    public class BranchRepeaterFilter : FilterBase
    {
        private const string RegistryValue = "WanScalersPresent";

        public BranchRepeaterFilter(TransactionalPropertyBag bag)
            : base(bag)
        {
        }

        // The parameter object has no members and is ignored, so new filters differ only in common
        // properties such as Mode.
        public BranchRepeaterFilter(TransactionalPropertyBag bag, OptionalBooleanParameters param)
            : base(bag)
        {
        }

        internal override IEnumerable<AttributeTypes.IAttribute> GetAttributes(Phase phase)
        {
            return new AttributeTypes.IAttribute[] { 
                new RegistryAttributeType(phase, RegistryValueKind.DWord, RegistryValue) };
        }

        public override string Synopsis
        {
            get
            {
                // Allow and Deny pick between two fixed texts instead of formatting the mode into
                // one text.
                return (Mode == Mode.Allow) ?
                        Strings.BranchRepeaterWithBR :
                        Strings.BranchRepeaterWithoutBR;
            }
        }

        public override string DescriptionToken()
        {
            return FilterStringTable.Tokenize((Mode == Mode.Allow) ?
                    "BranchRepeaterWithBR" :
                    "BranchRepeaterWithoutBR");
        }

        public override string ReportingDescriptionToken()
        {
            return FilterStringTable.Tokenize((Mode == Mode.Allow) ?
                    "BranchRepeaterReportingWith" :
                    "BranchRepeaterReportingWithout");
        }

        public override string ResultTokenModifier()
        {
            return (Mode == Mode.Allow) ? "With" : "Without";
        }

        // Allow passes when the value exists and is nonzero. Deny negates that, so it passes when
        // the value is missing or is 0.
        public override String Expression()
        {
            Expr.FABoolean expression =
                Expr.And(
                    Expr.RegistryValueExists(RegistryValue),
                    Expr.Not(Expr.Equal(Expr.RegistryValue(RegistryValue), 0))
                );

            if (Mode == Mode.Deny)
            {
                expression = Expr.Not(expression);
            }

            return expression.Value;
        }

        // There is no stored text for a search to match, so this always returns false.
        public override bool Matches(string search)
        {
            return false;
        }

        public override bool Overlaps(IFilter other)
        {
            // Any two instances overlap, because they carry no data that could tell them apart.
            return (other as BranchRepeaterFilter) != null;
        }

        public override IFilter Clone()
        {
            return new BranchRepeaterFilter(CopyPropertyBag());
        }

        // Empty, so serialization writes only Name, Enabled, Mode and Comment.
        protected override IEnumerable<string> DataProperties
        {
            get { return new string[0]; }
        }
    }

    /// <summary>
    /// Parameter set with no parameters, for filters whose only setting is the mode.
    /// </summary>
    public class OptionalBooleanParameters
    {
    }
}
