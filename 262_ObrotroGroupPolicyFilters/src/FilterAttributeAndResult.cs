using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// These attributes are compile time constants used to annotate extension classes.
    /// This allows the runtime to query the class and determine its capabilities.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
    public sealed class FilterAttribute : Attribute
    {
        /// <summary>
        /// Resource token of the localized filter name.
        /// </summary>
        private readonly string _localizedNameToken;

        /// <summary>
        /// Resource token of the localized filter explanation.
        /// </summary>
        private readonly string _localizedExplanationToken;

        #region Construction

        ///<summary>
        /// Construct a filter attribute.
        /// </summary>
        public FilterAttribute
        (
            String name,
            Type dynamicParameters,
            Type editControl,
            Type viewControl,
            String version,
            String supportedVersions,
            params Phase[] phases
        )
        {
            this.Name = name;

            this.Phases = phases;

            this.DynamicParameters = dynamicParameters;

            this.EditControl = editControl;

            this.ViewControl = viewControl;

            this.SupportedOn = new Version(version);
            // Version strings that fail to parse throw here, when the attribute is read through
            // reflection, not when it is compiled.
            this.SupportedVersions = VersionTokenDecoder.CreateFromString( supportedVersions );
            // These resource keys must exist as properties on Strings.Raw, or LocalizedName and
            // LocalizedExplanation get a null PropertyInfo and throw.
            _localizedNameToken = name + "FilterName";
            _localizedExplanationToken = name + "FilterExplanation";
        }

        #endregion // Construction

        /// <summary>
        /// Gets or sets a value indicating whether only a single instance of this filter is supported
        /// in a filter collection.
        /// </summary>
        public bool IsSingletonFilter { get; set; }

        /// <summary>
        /// The product versions supported by this filter.
        /// </summary>
        public VersionToken SupportedVersions { get; private set; }

        /// <summary>
        /// English language name of the filter as defined in the filter attribute.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Name of the filter localized for the current culture.
        /// </summary>
        public string LocalizedName
        {
            get
            { 
                Type type = typeof(Resources.Strings.Raw);
                System.Reflection.PropertyInfo info = type.GetProperty(_localizedNameToken);
                return (string) info.GetValue(null, null);
            }
        }

        /// <summary>
        /// LocalizedExplanation of the filter localized for the current culture.
        /// This string is typically found in the properties view title bar.
        /// </summary>
        public string LocalizedExplanation
        {
            get
            { 
                Type type = typeof(Resources.Strings.Raw);
                System.Reflection.PropertyInfo info = type.GetProperty(_localizedExplanationToken);
                return (string) info.GetValue(null, null);
            }
        }

        /// <summary>
        /// The type object for an implementation that must derive from IPropertyBag
        /// containing advanced filter specific parameters.
        /// </summary>
        public Type DynamicParameters { get; private set; }
        
        /// <summary>
        /// The primary edit control when configure the properties of the filter.
        /// </summary>
        public Type EditControl { get; private set; }
        
        /// <summary>
        /// The type of view control used to view the filter from an administrative user interface.
        /// </summary>
        public Type ViewControl { get; private set; }

        /// <summary>
        /// Gets each phase in which this filter operates.
        /// </summary>
        public IEnumerable<Phase> Phases { get; private set; }

        /// <summary>
        /// Gets the version of PowerShell Group Policy module in which this filter originally shipped in its current form.
        /// </summary>
        public Version SupportedOn { get; private set; }

        /// <summary>
        /// Gets or sets the name of the embedded help file of this filter.
        /// </summary>
        public string HelpFileName { get; set; }

        /// <summary>
        /// Reads the help content of this filter for the given help item.
        /// </summary>
        /// <param name="helpItemName">Name of the help item.</param>
        /// <returns>The help content, or null when there is none.</returns>
        public string GetHelpMaml(string helpItemName)
        {
            // Help exists only for the "New-Item" item; any other item, or a filter with no help
            // file, returns null.
            if (String.IsNullOrEmpty(HelpFileName) || helpItemName != "New-Item")
            {
                return null;
            }

            // When no embedded resource has this name, the stream is null and the StreamReader
            // constructor throws.
            var helpStream = GetType().Assembly.GetManifestResourceStream("Obrotro.GroupPolicy.Filters.Help." + HelpFileName);
            using (var reader = new System.IO.StreamReader(helpStream))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Provides utility and extensibility methods for the filter lifecycle.
    /// </summary>
    public static class FilterStringTable
    {
        /// <summary>
        /// Constant string used to delimit tokens in a filter result string.
        /// </summary>
        private const string Prefix = "#(Filter: ";
        /// <summary>
        /// Constant string used to delimit tokens in a filter result string.
        /// </summary>
        private const string Suffix = ")";
        /// <summary>
        /// Constant string used to delimit tokens in a filter result string.
        /// </summary>
        private const string Separator = " , ";

        /// <summary>
        /// Regular expression used to decode results tokens.
        /// </summary>
        static readonly System.Text.RegularExpressions.Regex
            _resultTokenRegex = new System.Text.RegularExpressions.Regex
            (
                @"
#\(Filter:\ 
(?<1>[\w]+)
Reporting
(?<2>
True
|
False
)
(?<3>[\w]*)
(?<4>
Allow
|
Deny
)
(
\ ,\ 
(
(?<5>
.*?
)
(?<!
\\
)
)
)*
\)", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace
            );

        /// <summary>
        /// Generate the true result token for this instance.
        /// </summary>
        /// <returns>True preport result token.</returns>  
        public static string TrueResultToken(IFilter filter)
        {
            // Builds the token name "<type>ReportingTrue<modifier><mode>", for example
            // "OUReportingTrueAllow" with no modifier. The regex in LookupResultToken splits it
            // back into its parts, so the order here must stay in step with that pattern.
            var name = string.Format("{0}ReportingTrue{1}{2}", filter.FilterType, filter.ResultTokenModifier(), filter.Mode);
            return Tokenize(name, filter.ResultTokenArguments().ToArray());
        }

        /// <summary>
        /// Generate the false result token for this instance.
        /// </summary>
        /// <returns>False report result token.</returns>    
        public static string FalseResultToken(IFilter filter)
        {
            var name = string.Format("{0}ReportingFalse{1}{2}", filter.FilterType, filter.ResultTokenModifier(), filter.Mode);
            return Tokenize(name, filter.ResultTokenArguments().ToArray());
        }
        
        /// <summary>
        /// Lookup a result token to decompose it into its component parts for external consumption.
        /// </summary>
        /// <param name="token">The token to lookup and decompose.</param>
        /// <returns>An instance of a result information structure or throws an argument exception if it cannot be decoded.</returns>
        public static FilterResult LookupResultToken(string token)
        {
            var match = _resultTokenRegex.Match(token);
            if (!match.Success)
            {
                throw new ArgumentException("token");
            }

            // The modifier group is greedy \w*, so it takes word characters up to the last "Allow"
            // or "Deny". A modifier that itself ends in one of those words parses the same way.
            var filterType = match.Groups[1].Captures[0].Value;
            var matched = bool.Parse(match.Groups[2].Captures[0].Value);
            var modifier = (match.Groups[3].Captures.Count == 0) ? string.Empty : match.Groups[3].Captures[0].Value;
            var mode = (Mode)Enum.Parse(typeof(Mode),match.Groups[4].Captures[0].Value);
            var facilityArguments = match.Groups[5].Captures.Cast<System.Text.RegularExpressions.Capture>().Select(c=>Lookup(Unescape(c.Value))).ToArray();

            // Invert message in this instance only for the User Interface. Filter true/false 
            // state is unmodified consistent with logged events in the Windows Event Log.
            if (mode == Mode.Deny) matched = !matched;

            // The resource key joins the type, the modifier and the result after the Deny
            // inversion, for example "OUTrueReportResult"; bool renders as "True" or "False".
            string key = filterType + modifier + matched + "ReportResult";
            var toLookup = Resources.Strings.ResourceManager.GetString(key, Resources.Strings.Culture);

            // A missing resource key gives a null format, and Format then throws.
            return new FilterResult {FilterType = filterType, Mode = mode, Matched = matched, Text = Resources.Strings.Format(toLookup,facilityArguments)};
        }

        /// <summary>
        /// Takes an input string and checks for the token prefix and suffix.
        /// If found the tokenized string in the middle of the input is localized,
        /// else, return the original string.
        /// </summary>
        /// <param name="toLookup">Input string to be localized.</param>
        /// <returns>Localized string on localization success,
        /// else, returns the original string.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string Lookup(string toLookup)
        {
            if(!toLookup.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)
                || !toLookup.EndsWith(Suffix, StringComparison.OrdinalIgnoreCase))
            {
                // Return the original if string is not tokenized.
                return toLookup;
            }

            // Strips the prefix and suffix. For "#(Filter: a , b)" this leaves "a , b".
            string tokenizedString = toLookup.Substring(Prefix.Length, toLookup.Length - Prefix.Length - Suffix.Length);

            try
            {
                // Splitting on " , " does not honour escapes, so an escaped comma followed by a
                // space still splits here. Empty entries are dropped.
                string[] tokens = tokenizedString.Split(new string[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

                // The first token is the resource key; the rest are formatting arguments, and each
                // is looked up again, so nested tokens are localized recursively.
                var resourceString = Resources.Strings.ResourceManager.GetString(tokens.Select(s =>Lookup(Unescape(s))).First(),Resources.Strings.Culture);

                return Resources.Strings.Format(resourceString, tokens.Select(s =>Lookup(Unescape(s))).Skip(1).ToArray());

            }
            catch (Exception e)
            {
                // Any failure, including a missing key or bad format arguments, falls back to the
                // raw inner text rather than the full token.
                Utilities.Diagnostics.Tracer.Filters.Error(e.ToString());
                // On localization error, return the original string.
                return tokenizedString;
            }
        }

        /// <summary>
        /// Generates a tokenized string from the given arguments. Format for this generation is
        /// Example arguments and its tokenized string:
        /// arguments = ("token", "a, b")
        /// Tokenized String = "#(Filter: token , a\, b)"
        /// </summary>
        /// <param name="token">Base token.</param>
        /// <param name="args">Collection of arguments.</param>
        /// <returns>Tokenized string based on given arguments.</returns>
        internal static string Tokenize(string token, params string[] args)
        {
            // The token name is escaped like its arguments, so commas or parentheses in it cannot
            // break the token's structure.
            return Prefix + string.Join(Separator, new[] { Escape(token) }.Concat(args.Select(s => Escape(s))).ToArray()) + Suffix;
        }

        /// <summary>
        /// Escapes a piece of text for use in a tokenized result string.
        /// </summary>
        /// <param name="s">Text to be escaped.</param>
        /// <returns>The escaped text.</returns>
        private static string Escape(string s)
        {
            // The separator comma and the closing parenthesis are escaped with a backslash; a
            // backslash itself is not escaped, so text ending in a backslash cannot be recovered
            // exactly.
            return s.Replace(",", "\\,").Replace(")", "\\)");
        }

        /// <summary>
        /// Unescapes a piece of text from the tokenized result string.
        /// </summary>
        /// <param name="s">The text to be unescaped.</param>
        /// <returns>The unescaped text.</returns>
        private static string Unescape(string s)
        {
            return s.Replace("\\,", ",").Replace("\\)", ")");
        }
    }

    /// <summary>
    /// Instances of this class represent decoded analysis result tokens.
    /// </summary>
    public class FilterResult
    {
        /// <summary>
        /// Gets or sets the filter type to which the result applies.
        /// </summary>
        public string FilterType { get; internal set; }
        
        /// <summary>
        /// Gets or sets the evaluated result of applying the filter to input.
        /// </summary>
        public bool Matched { get; internal set; }
        
        /// <summary>
        /// Gets or sets the filter mode typically allow or deny.
        /// </summary>
        public Mode Mode { get; internal set; }
        
        /// <summary>
        /// Gets or sets the user interface presentation friendly result of the instrumented analysis.
        /// </summary>
        public string Text { get; internal set; }
    }
}
