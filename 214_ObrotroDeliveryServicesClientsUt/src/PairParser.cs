/*
 * Extracts key=value pairs from a header-style string into a dictionary, and only values in double
 * or single quotes are taken.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public static class PairParser
	{
		private static Regex parsePairsRegex = new Regex(PAIR_EXTRACT_REGEX,  RegexOptions.Multiline | RegexOptions.CultureInvariant | RegexOptions.Compiled);
		/// <summary>
		/// Example: ObneZo realm="r", reason='x' gives realm→r and reason→x. A key cannot contain
		/// whitespace, so ObneZo is not taken as a key. Unquoted values are not matched, and each
		/// value ends at its first closing quote of the same kind.
		/// </summary>
		private const string PAIR_EXTRACT_REGEX = "\\s*,?\\s*(?<KeyName>\\S+?)\\s*=\\s*(\"(?<KeyValue>.*?)\"|'(?<KeyValue>.*?)')";

		public static Dictionary<string, string> ParsePairs(string pairContainingString)
		{
			// Keys are case-sensitive, and a repeated key keeps its first value.
			var arguments = new Dictionary<string, string>(System.StringComparer.Ordinal);
			// A null or empty input gives an empty dictionary.
			if (!string.IsNullOrEmpty(pairContainingString))
			{
				var matches = parsePairsRegex.Matches(pairContainingString);
				foreach (Match match in matches)
				{
					if (!arguments.ContainsKey(match.Groups["KeyName"].Value))
					{
						arguments.Add(match.Groups["KeyName"].Value, match.Groups["KeyValue"].Value);
					}
				}
			}
			return arguments;
		}
	}
}
