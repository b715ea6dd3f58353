using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalreRo.VoiceCommands
{
    /// <summary>
    /// What a spoken sentence gave: the matched command (null if none), whether the hotword was
    /// heard, and the words after the hotword (or the whole sentence when no hotword is set).
    /// </summary>
    internal class ParseResult
    {
        public Models.Command Command { get; set; }
        public bool HotwordMatch { get; set; }
        public string Phrase { get; set; } = "";
    }

    /// <summary>
    /// Matches a spoken sentence to the voice commands. Words are compared in lower case with
    /// punctuation ignored. When a hotword is set (alternatives separated by ";;", as the learn
    /// button writes them) nothing matches unless the sentence contains it, and only the words after
    /// it count. A command matches when one of its phrases is the phrase, or else is contained in it
    /// as whole words; the exact and then the longest phrase wins.
    /// </summary>
    internal class SentenceParser
    {
        public ParseResult Parse(string speech, List<Models.Command> commands, string hotword)
        {
            var result = new ParseResult();
            string text = Normalize(speech);
            result.Phrase = text;

            var hotwords = Split(hotword);
            if (hotwords.Count > 0)
            {
                string heard = hotwords.OrderByDescending(h => h.Length).FirstOrDefault(h => IndexOfWords(text, h) >= 0);
                if (heard == null)
                {
                    return result;
                }
                result.HotwordMatch = true;
                result.Phrase = text.Substring(IndexOfWords(text, heard) + heard.Length).Trim();
            }

            int bestScore = 0;
            foreach (var command in commands ?? new List<Models.Command>())
            {
                foreach (var phrase in (command.Phrases ?? new List<string>()).SelectMany(Split))
                {
                    int score = phrase == result.Phrase ? 1000 + phrase.Length : IndexOfWords(result.Phrase, phrase) >= 0 ? phrase.Length : 0;
                    if (score > bestScore)
                    {
                        bestScore = score;
                        result.Command = command;
                    }
                }
            }
            return result;
        }

        private static List<string> Split(string text)
        {
            return (text ?? "").Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Normalize).Where(x => x != "").ToList();
        }

        private static string Normalize(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in (text ?? "").ToLowerInvariant())
            {
                sb.Append(char.IsLetterOrDigit(c) ? c : ' ');
            }
            return string.Join(" ", sb.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        // Position of words as whole words inside text, or -1.
        private static int IndexOfWords(string text, string words)
        {
            return (" " + text + " ").IndexOf(" " + words + " ", StringComparison.Ordinal);
        }
    }
}
