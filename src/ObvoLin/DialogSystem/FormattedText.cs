using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A dialog line with its codes parsed. A line may hold escape codes as written in PO files
    /// (\n, \t, \" and \\) and timestamp codes {t=seconds}, which start the text after them that
    /// many seconds into the line. For example "Wait...{t=1.5}now!" shows "Wait..." from 0 s and
    /// "now!" from 1.5 s.
    /// </summary>
    public class FormattedText
    {
        public struct TimeStamp
        {
            public float Time;
            public string FormattedText;

            public TimeStamp(float time, string text)
            {
                Time = time;
                FormattedText = text;
            }
        }

        private static readonly Regex TimestampCode = new Regex(@"\{t=(\d+(?:\.\d+)?)\}");

        /// <summary>
        /// The whole line without its codes.
        /// </summary>
        public string formattedText { get; private set; }

        /// <summary>
        /// The timed parts of the line in order; empty when the line has no timestamp codes or was
        /// parsed without them.
        /// </summary>
        public TimeStamp[] formattedTimestamps { get; private set; }
        public bool hasFormattedTimeStamps => formattedTimestamps.Length > 0;

        /// <summary>
        /// Characters shown, leaving out rich text tags such as &lt;b&gt;, as the text component
        /// counts them.
        /// </summary>
        public int totalTextCharacters { get; private set; }

        /// <summary>
        /// Without timestamps, timestamp codes are dropped and the line is one untimed text.
        /// </summary>
        public FormattedText(string text, bool timestamps = false)
        {
            string parsed = ParseCode(text ?? "", timestamps);
            MatchCollection codes = TimestampCode.Matches(parsed);

            if (codes.Count == 0)
            {
                formattedText = parsed;
                formattedTimestamps = new TimeStamp[0];
            }
            else
            {
                var parts = new List<TimeStamp>();
                var whole = new StringBuilder();

                // Text before the first code starts with the line.
                AddPart(parts, whole, 0f, parsed.Substring(0, codes[0].Index));

                for (int i = 0; i < codes.Count; i++)
                {
                    int start = codes[i].Index + codes[i].Length;
                    int end = i + 1 < codes.Count ? codes[i + 1].Index : parsed.Length;
                    float time = float.Parse(codes[i].Groups[1].Value, CultureInfo.InvariantCulture);

                    AddPart(parts, whole, time, parsed.Substring(start, end - start));
                }

                formattedText = whole.ToString();
                formattedTimestamps = parts.ToArray();
            }

            totalTextCharacters = CountShownCharacters(formattedText);
        }

        /// <summary>
        /// An empty part is left out, so the part before it lasts until the next one.
        /// </summary>
        private static void AddPart(List<TimeStamp> parts, StringBuilder whole, float time, string text)
        {
            if (text.Length == 0)
                return;

            parts.Add(new TimeStamp(time, text));
            whole.Append(text);
        }

        /// <summary>
        /// Resolves the escape codes of a text; timestamp codes are kept only when keepTimestamps
        /// is set. For example A\nB{t=2}C without timestamps gives "A", a new line, then "BC".
        /// </summary>
        public static string ParseCode(string code, bool keepTimestamps)
        {
            if (!keepTimestamps)
                code = TimestampCode.Replace(code, "");

            var result = new StringBuilder(code.Length);

            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] == '\\' && i + 1 < code.Length)
                {
                    i++;

                    if (code[i] == 'n')
                        result.Append('\n');
                    else if (code[i] == 't')
                        result.Append('\t');
                    else
                        result.Append(code[i]);
                }
                else
                {
                    result.Append(code[i]);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// A '&lt;' opens a tag only when a '&gt;' closes it before the next '&lt;'.
        /// </summary>
        private static int CountShownCharacters(string text)
        {
            int count = 0;

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '<')
                {
                    int close = text.IndexOf('>', i + 1);
                    int nextOpen = text.IndexOf('<', i + 1);

                    if (close > 0 && (nextOpen < 0 || close < nextOpen))
                    {
                        i = close;
                        continue;
                    }
                }

                count++;
            }

            return count;
        }
    }
}
