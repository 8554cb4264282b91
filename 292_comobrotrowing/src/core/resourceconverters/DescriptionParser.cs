/*
 * Splits a description at its first case-insensitive KEYWORDS: marker into plain text and a
 * trailing list of whitespace-separated tokens, each a bare keyword or a name=value property. The
 * whole tail must match one anchored regex, and when it does not the raw description comes back
 * unchanged with no keywords or properties.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.resourceconverters
{
    public class DescriptionParser
    {
        private const string KeywordsReservedName = "KEYWORDS:";
        /// <summary>
        /// A value is either quoted, allowing spaces but no quotes, or bare, stopping at
        /// whitespace, = or a quote; both alternatives fill the same PropertyValue group, so their
        /// captures stay in token order.
        /// </summary>
        private const string PropertyPattern = @"(?'PropertyName'[^\s\=\""]+)\=(?:(?:\""(?'PropertyValue'[^\""]*)\"")|(?'PropertyValue'[^\s\=\""]*))";
        private const string KeywordPattern = @"(?'Keyword'[^\s=\""]+)";
        /// <summary>
        /// Anchored at both ends, so a single unrecognised token, such as a stray quote, makes the
        /// whole match fail.
        /// </summary>
        private static readonly string FullPattern = string.Format("^({0}\\s*(?:{1}|{2})?(?:\\s+(?:{1}|{2}))*)\\s*$",
            KeywordsReservedName,
            KeywordPattern,
            PropertyPattern);

        private static readonly Regex FullPatternRegex = new Regex(FullPattern, RegexOptions.IgnoreCase);
        private const string KeywordGroupName = "Keyword";
        private const string PropertyNameGroupName = "PropertyName";
        private const string PropertyValueGroupName = "PropertyValue";
        private const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

        public ParsedDescription ParseDescription(string rawDescription)
        {
            if (string.IsNullOrEmpty(rawDescription))
            {
                return new ParsedDescription(string.Empty, null, null);
            }

            var indexOfKeywords = rawDescription.IndexOf(KeywordsReservedName, Comparison);
            if (indexOfKeywords == -1)
            {
                // No keywords in the description
                return new ParsedDescription(rawDescription, null, null);
            }

            // The marker stays at the start of keywordText, because CleanKeywords strips its first
            // characters as the marker.
            var descriptionText = rawDescription.Substring(0, indexOfKeywords).Trim();
            var keywordText = rawDescription.Substring(indexOfKeywords).Trim();

            var match = FullPatternRegex.Match(CleanKeywords(keywordText));

            if (!match.Success)
            {
                // Unable to parse keywords or properties, return as default
                return new ParsedDescription(rawDescription, null, null);
            }

            return new ParsedDescription(descriptionText, ExtractKeywords(match), ExtractProperties(match));
        }

        private static string CleanKeywords(string toClean)
        {
            var withoutSingleKeyword = toClean.Substring(KeywordsReservedName.Length);
            var secondKeyword = withoutSingleKeyword.IndexOf(KeywordsReservedName, Comparison);
            while (secondKeyword != -1)
            {
                // Each later marker is replaced by a space, so "KEYWORDS:a KEYWORDS:b" becomes
                // "KEYWORDS: a  b" and all tokens join one list.
                withoutSingleKeyword = string.Format("{0} {1}",
                    withoutSingleKeyword.Substring(0, secondKeyword),
                    withoutSingleKeyword.Substring(secondKeyword + KeywordsReservedName.Length));

                secondKeyword = withoutSingleKeyword.IndexOf(KeywordsReservedName, Comparison);
            }
            return string.Format("{0} {1}", KeywordsReservedName, withoutSingleKeyword).TrimEnd();
        }

        private static string[] ExtractKeywords(Match match)
        {
            var keywords = match.GetGroupValues(KeywordGroupName);
            return keywords != null ? keywords.ToArray() : null;
        }

        private static PropertyValues ExtractProperties(Match match)
        {
            var propertyNames = match.GetGroupValues(PropertyNameGroupName);
            var propertyValues = match.GetGroupValues(PropertyValueGroupName);
            if (propertyNames == null || propertyValues == null)
            {
                return null;
            }

            // Uses the default case-sensitive string comparer, so Color and color become separate
            // properties.
            var propertyMap = new Dictionary<string, List<string>>();

            // Names and values are paired by position; taking the smaller count keeps a mismatch
            // from indexing past either list.
            var count = Math.Min(propertyNames.Count, propertyValues.Count);
            for (var i = 0; i < count; i++)
            {
                MergeMultiProperty(propertyMap, propertyNames[i], propertyValues[i]);
            }

            return new PropertyValues(propertyMap);
        }

        /// <summary>
        /// Repeated names collect their values in order, so color=red color=blue gives color with
        /// the list [red, blue].
        /// </summary>
        private static void MergeMultiProperty<TKey, TValue>(IDictionary<TKey, List<TValue>> dictionary, TKey key, TValue value)
        {
            List<TValue> list;
            if (dictionary.TryGetValue(key, out list))
            {
                list.Add(value);
                return;
            }

            dictionary.Add(key, new List<TValue> { value });
        }
    }
}
