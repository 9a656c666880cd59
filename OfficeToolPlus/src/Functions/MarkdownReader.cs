using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Windows.Input;

namespace OfficeToolPlus.Functions
{
    /// <summary>
    /// Turns the little Markdown that messages use into one paragraph: "#" headings and **text**
    /// in bold, "---" as a rule line, [text](link) as a hyperlink that raises
    /// NavigationCommands.GoToPage with the link, and a line break for each line.
    /// </summary>
    public class MarkdownReader
    {
        private static readonly Regex Inline = new(@"\[(?<text>[^\]]+)\]\((?<link>[^)\s]+)\)|\*\*(?<bold>.+?)\*\*");

        private readonly string text;

        public MarkdownReader(string text)
        {
            this.text = text ?? string.Empty;
        }

        public Paragraph GetParagraph()
        {
            var paragraph = new Paragraph();
            var lines = text.Replace("\r", string.Empty).Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0) paragraph.Inlines.Add(new LineBreak());
                var line = lines[i].Trim();
                if (line.StartsWith('#'))
                {
                    paragraph.Inlines.Add(new Bold(new Run(line.TrimStart('#').Trim())));
                }
                else if (line == "---")
                {
                    paragraph.Inlines.Add(new Run(new string('\u2014', 20)));
                }
                else
                {
                    AddInlines(paragraph, line);
                }
            }

            return paragraph;
        }

        private static void AddInlines(Paragraph paragraph, string line)
        {
            var position = 0;
            foreach (Match match in Inline.Matches(line))
            {
                paragraph.Inlines.Add(new Run(line[position..match.Index]));
                if (match.Groups["bold"].Success)
                {
                    paragraph.Inlines.Add(new Bold(new Run(match.Groups["bold"].Value)));
                }
                else
                {
                    paragraph.Inlines.Add(new Hyperlink(new Run(match.Groups["text"].Value))
                    {
                        Command = NavigationCommands.GoToPage,
                        CommandParameter = match.Groups["link"].Value
                    });
                }

                position = match.Index + match.Length;
            }

            paragraph.Inlines.Add(new Run(line[position..]));
        }
    }
}
