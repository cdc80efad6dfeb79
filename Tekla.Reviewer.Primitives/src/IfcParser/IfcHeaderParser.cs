/*
 * Reads a STEP text stream and takes the author list and originating system from its FILE_NAME
 * entry. The stream is either the file itself or the first entry of a .ifczip archive. The
 * constructor does all the work: Parse collects the text up to the first ENDSEC; and hashes the
 * header section. Scan turns the FILE_NAME arguments into list markers and strings, and Group and
 * GroupFrom nest them into lists. Each property starts empty and stays empty when its part can't
 * be read or found.
 */
namespace Tekla.Reviewer.Primitives.IfcParser
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Reads the HEADER section of an IFC (STEP) file, or of the first entry of an .ifczip, and takes
    /// the authors and originating system from its FILE_NAME entry. Files of other formats give
    /// empty values.
    /// </summary>
    public sealed class IfcHeaderParser
    {
        /// <summary>
        /// The header sits at the start of the file; scanning stops after this many characters.
        /// </summary>
        private const int MaxHeaderLength = 1 << 16;

        public IfcHeaderParser(string path)
        {
            // Set before the try so that a failed read, or a file with no header, leaves empty
            // strings rather than nulls.
            OriginatingSystem = Author = Hashcode = string.Empty;
            try
            {
                using (var file = File.OpenRead(path))
                {
                    // The extension alone decides the format: a .ifczip in any letter case is read
                    // as a zip archive, and anything else as plain text.
                    if (string.Equals(Path.GetExtension(path), ".ifczip", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the first archive entry is read. An archive with no entries makes
                        // First throw InvalidOperationException, which the catch below turns into
                        // empty values.
                        using (var archive = new ZipArchive(file, ZipArchiveMode.Read))
                        using (var entry = archive.Entries.First().Open())
                        {
                            Parse(ScanBuff.GetBuffer(entry));
                        }
                    }
                    else
                    {
                        Parse(ScanBuff.GetBuffer(file));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        public string OriginatingSystem { get; private set; }

        public string Author { get; private set; }

        /// <summary>
        /// SHA-1 of the header text, in hex; empty when the file has no header.
        /// </summary>
        public string Hashcode { get; private set; }

        /// <summary>
        /// Reads at most MaxHeaderLength (65536) characters and stops right after the first
        /// ENDSEC;, so the text holds the header section and whatever precedes it.
        /// </summary>
        private void Parse(ScanBuff buffer)
        {
            var text = new StringBuilder();
            int c;
            while (text.Length < MaxHeaderLength && (c = buffer.Read()) != ScanBuff.EndOfFile)
            {
                text.Append((char)c);
                // The last seven characters are compared only when a ';' arrives. Max and Min keep
                // the range inside a text shorter than seven characters; at length 3 it compares
                // characters 0 to 2, which can't match.
                if (c == ';' && text.ToString(Math.Max(0, text.Length - 7), Math.Min(7, text.Length)) == "ENDSEC;")
                    break;
            }

            var all = text.ToString();
            int begin = all.IndexOf("HEADER;", StringComparison.Ordinal);
            int end = all.IndexOf("ENDSEC;", StringComparison.Ordinal);
            // If HEADER; is missing, or the first ENDSEC; comes before it or is missing (end is
            // -1), all three values stay empty.
            if (begin < 0 || end < begin)
                return;

            // The header runs from HEADER; up to but not including ENDSEC;. The SHA-1 covers
            // exactly that text as UTF-8 and is written as lowercase hex pairs, 40 characters.
            var header = all.Substring(begin, end - begin);
            using (var sha = SHA1.Create())
            {
                Hashcode = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(header)).Select(b => b.ToString("x2")));
            }

            // The keyword matches in any letter case. Scanning starts just after its nine
            // characters, so it begins with the opening parenthesis of the arguments.
            int fileName = header.IndexOf("FILE_NAME", StringComparison.OrdinalIgnoreCase);
            if (fileName < 0)
                return;

            // A STEP FILE_NAME entry lists name, time stamp, author list, organization list,
            // preprocessor version, originating system and authorization, which is why indexes 2
            // and 5 are taken.
            var values = Group(Scan(ScanBuff.GetBuffer(header.Substring(fileName + 9))).GetEnumerator());
            var authors = values.ElementAtOrDefault(2) as List<object>;
            if (authors != null)
                Author = string.Join(", ", authors.OfType<string>().Where(a => a.Length > 0));
            // If the sixth value is missing or is a list, the originating system stays empty.
            OriginatingSystem = values.ElementAtOrDefault(5) as string ?? string.Empty;
        }

        /// <summary>
        /// The items of the first parenthesised list: strings, and lists of items.
        /// </summary>
        private static List<object> Group(IEnumerator<HeaderGroupData> items)
        {
            // Input that doesn't begin with '(' gives an empty list, and ElementAtOrDefault in
            // Parse then yields null.
            return items.MoveNext() && items.Current is HeaderGroupDataBeginList ? GroupFrom(items) : new List<object>();
        }

        /// <summary>
        /// Called after a '(' has been consumed. It collects items until the matching ')' or the
        /// end of input and recurses on each nested '(', so (('a'),'b') becomes [[a], b].
        /// </summary>
        private static List<object> GroupFrom(IEnumerator<HeaderGroupData> items)
        {
            var group = new List<object>();
            while (items.MoveNext() && !(items.Current is HeaderGroupDataEndList))
            {
                var text = items.Current as HeaderGroupDataString;
                // Only strings and begin markers reach this line, since Scan yields nothing else
                // and an end marker stops the loop. A begin marker opens a nested list.
                group.Add(text != null ? (object)text.Text : GroupFrom(items));
            }

            return group;
        }

        /// <summary>
        /// Splits STEP text into list markers and strings; '$' (unset) is an empty string.
        /// </summary>
        private static IEnumerable<HeaderGroupData> Scan(ScanBuff buffer)
        {
            // Reads until ';' or the end of input. Commas, blanks and unquoted words are skipped,
            // so only parentheses, '$' and quoted strings produce items.
            int c;
            while ((c = buffer.Read()) != ScanBuff.EndOfFile && c != ';')
            {
                if (c == '(')
                    yield return new HeaderGroupDataBeginList();
                else if (c == ')')
                    yield return new HeaderGroupDataEndList();
                else if (c == '$')
                    yield return new HeaderGroupDataString(string.Empty);
                else if (c == '\'')
                {
                    var text = new StringBuilder();
                    while ((c = buffer.Read()) != ScanBuff.EndOfFile)
                    {
                        if (c == '\'')
                        {
                            // A quote followed by another quote is an escaped quote and adds one
                            // quote, so 'it''s' reads as it's. Any other next character is put
                            // back by restoring Pos, and the string ends.
                            int mark = buffer.Pos;
                            if (buffer.Read() != '\'')
                            {
                                buffer.Pos = mark;
                                break;
                            }
                        }
                        text.Append((char)c);
                    }
                    yield return new HeaderGroupDataString(text.ToString());
                }
            }
        }
    }
}
