/*
 * Wraps one string into lines of at most CHARS_PER_LINE characters for printing, breaking at
 * spaces where it can. The space-based wrapper repeatedly finds the last space within the width,
 * emits the text before it and drops that space. When no space fits, it passes the rest to the
 * fixed-width chunker. Input already within the width comes back unchanged with no newline, while
 * wrapped output ends every line with one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PRITAVEL
{
    partial class PrinterS
    {
        public static string SingleLineStringToMultilineSpace(string line, bool center = false)
        {
            StringBuilder s = new StringBuilder();
            bool maxLen = false;
            bool foundSpace = false;
            int lastSpace = line.Length - 1;

            if (line.Length <= CHARS_PER_LINE)
                return line;

            while (maxLen == false)
            {
                foundSpace = false;
                for (lastSpace = line.Length - 1; lastSpace >= 0; lastSpace--)
                {
                    // Index CHARS_PER_LINE itself is still accepted, because the space there is
                    // dropped; with width 10 and a space at index 10, the line is characters 0 to
                    // 9.
                    if (lastSpace > CHARS_PER_LINE)
                        continue;

                    if (line[lastSpace] == ' ')
                    {
                        foundSpace = true;
                        break;
                    }
                }

                // If no space falls within the width, the whole remainder is chunked at fixed
                // width and the loop ends there. The chunks already end with a newline.
                if (foundSpace == false)
                {
                    s.Append(SingleLineStringToMultilineNoSpace(line, center));
                    return s.ToString();
                }

                // The substring stops before the space, and the next step skips it, so no line
                // starts or ends with that break space.
                String l = line.Substring(0, lastSpace);

                // Ispis prvog reda
                if (center)
                    s.AppendLine(FillToEnd(l, ' '));
                else
                    s.AppendLine(l);

                line = line.Substring(lastSpace + 1);

                // The loop stops only once the remainder fits, which is then written as the last
                // line.
                if (line.Length <= CHARS_PER_LINE)
                {
                    maxLen = true;

                    // Ispis do kraja ako je to sve što nam je ostalo u line
                    if (center)
                        s.AppendLine(FillToEnd(line, ' '));
                    else
                        s.AppendLine(line);
                }
            }

            return s.ToString();
        }

        private static string SingleLineStringToMultilineNoSpace(string line, bool center = false)
        {
            StringBuilder s = new StringBuilder();

            string l;

            if (line.Length <= CHARS_PER_LINE)
                return line;

            while (line.Length > CHARS_PER_LINE)
            {
                // Trimming can make a chunk shorter than the width, because spaces at its edges
                // are removed.
                l = line.Substring(0, CHARS_PER_LINE).Trim();
                if (center)
                    s.AppendLine(FillToEnd(l, ' '));
                else
                    s.AppendLine(l);
                // The remainder is trimmed too, so its leading spaces do not count towards the
                // next chunk.
                line = line.Substring(CHARS_PER_LINE).Trim();
            }

            // Trimming can leave the remainder empty, for example when only spaces were left; then
            // no blank line is added.
            if (line.Length > 0)
            {
                if (center)
                    s.AppendLine(FillToEnd(line, ' '));
                else
                    s.AppendLine(line);
            }

            return s.ToString();
        }

        private static List<string> SingleLineStringToMultilineNoSpaceList(string line)
        {
            List<string> s = new List<string>();

            string l;

            if (line.Length <= CHARS_PER_LINE)
            {
                s.Add(line);
                return s;
            }

            // Unlike the string variant, the lines are not padded and carry no newline.
            while (line.Length > 0)
            {
                if (line.Length > CHARS_PER_LINE)
                {
                    l = line.Substring(0, CHARS_PER_LINE).Trim();
                    s.Add(l);
                    line = line.Substring(CHARS_PER_LINE).Trim();
                }
                else
                {
                    s.Add(line);
                    line = "";
                }
            }

            return s;
        }
    }
}
