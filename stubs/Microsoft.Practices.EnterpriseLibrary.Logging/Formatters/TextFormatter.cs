// Stand-in for the Enterprise Library logging block: fills a template's {tokens} from an entry.
using System;
using System.Globalization;
using System.Text;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public class TextFormatter
    {
        private readonly string template;

        public TextFormatter(string template)
        {
            this.template = template;
        }

        public string Format(LogEntry log)
        {
            // Only these seven tokens are filled. Others, such as {priority} or {title}, stay in
            // the text as written, unlike the library's formatter, which fills them.
            StringBuilder text = new StringBuilder(template);
            text.Replace("{timestamp(local)}", log.TimeStamp.ToLocalTime().ToString(CultureInfo.CurrentCulture));
            text.Replace("{timestamp}", log.TimeStamp.ToString(CultureInfo.CurrentCulture));
            text.Replace("{processId}", log.ProcessId);
            text.Replace("{severity}", log.Severity.ToString());
            text.Replace("{category}", string.Join(", ", log.Categories));
            text.Replace("{newline}", Environment.NewLine);
            text.Replace("{message}", log.Message);
            return text.ToString();
        }
    }
}
