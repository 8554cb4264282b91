/*
 * Builds console help text as a list of lines, word-wrapping free text and two-column parameter
 * tables to ConsoleWidth minus a Margin on each side. Callers add strings, blank lines and
 * parameter blocks in the order they should appear, then read Output. Wrapping backs up from the
 * width limit to the nearest space, and cuts hard at the width when a run has no space.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Obrotro.Velbelia.Common
{
    public class HelpTextFormatter
    {
        List<string> output = new List<string>();

        public HelpTextFormatter()
        {
            ConsoleWidth = 80;
            Margin = 3;
            Separator = 3;
        }

        public int ConsoleWidth { get; set; }
        public int Margin { get; set; }
        public int Separator { get; set; }
        public Collection<string> Output { get { return new Collection<string>(output); } }

        public void AddString(string message)
        {
            AddStringInternal(message);
        }

        public void AddLine()
        {
            output.Add(string.Empty);
        }

        public void AddParameters(string header, IDictionary<string, string> parameters)
        {
            output.Add(string.Empty);
            output.Add(header);
            AddParametersInternal(parameters);
        }

        private void AddParametersInternal(IDictionary<string, string> definitions)
        {
            int maxKeyLength = MaxLength(definitions.Keys);
            // This is the width left for the description column. With the defaults and a longest
            // key of 10, it is 80 - 3*2 - 10 - 3 = 61.
            int valueLength = ConsoleWidth - Margin * 2 - maxKeyLength - Separator;

            // Pads every key to the width of the longest key. With width 10 the format is three
            // spaces, {0,-10}, then three spaces, so all descriptions start in the same column.
            string format = AddSpaces(Margin) + "{0,-" + maxKeyLength + "}" + AddSpaces(Separator);
            string paddedString = string.Empty;

            foreach (KeyValuePair<string, string> pair in definitions)
            {
                output.Add(string.Empty);
                string key = pair.Key;
                string value = pair.Value;

                paddedString = string.Format(CultureInfo.CurrentCulture, format, key);

                int i = 0;
                int lineCount = 0;
                while (i < value.Length)
                {
                    lineCount = value.Length - i > valueLength ? valueLength : value.Length - i;
                    // Backs lineCount off from the cut point until the character just past it is a
                    // space. When the rest of the value fits, the loop does not run.
                    for (; i + lineCount < value.Length && (lineCount > 0 && value[i + lineCount] != ' '); lineCount--)
                        ;

                    if (lineCount == 0)
                    {
                        lineCount = value.Length - i > valueLength ? valueLength : value.Length - i;
                    }

                    // Trim drops the space at which the previous line broke. Continuation lines
                    // are indented by the whole key column in place of the key.
                    paddedString += value.Substring(i, lineCount).Trim();
                    output.Add(paddedString);
                    i += lineCount;
                    paddedString = AddSpaces(Margin + maxKeyLength + Separator);
                }
            }
        }

        private void AddStringInternal(string message)
        {
            int lineLength = ConsoleWidth - Margin * 2;
            int lineStart = 0;
            int lineCount = 0;

            while (lineStart < message.Length)
            {
                lineCount = message.Length - lineStart > lineLength ? lineLength : message.Length - lineStart;

                // With lineLength 5 and "aaa bbb", lineCount goes 5, 4, 3 and stops at the space,
                // giving "aaa". The next line is " bbb", which keeps its leading space because
                // nothing here trims it.
                for (; (lineStart + lineCount < message.Length) && (lineCount > 0 && message[lineStart + lineCount] != ' '); lineCount--)
                    ;

                // There is no space within the width, so the word is cut at full width.
                if (lineCount == 0)
                {
                    lineCount = message.Length - lineStart > lineLength ? lineLength : message.Length - lineStart;
                }

                output.Add(AddSpaces(Margin) + message.Substring(lineStart, lineCount));
                lineStart += lineCount;
            }
        }

        private static int MaxLength(IEnumerable<string> strings)
        {
            // An empty key set gives 0, since Max throws on an empty sequence.
            if (strings.Count() > 0)
            {
                return strings.Max(s => s.Length);
            }
            return 0;
        }

        private static string AddSpaces(int count)
        {
            return new string(' ', count);
        }
    }
}
