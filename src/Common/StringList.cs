/*
 * Extends List<string> with line-splitting Add, Insert and indexer members, multi-line Text,
 * delimited CommaText with quote handling, and load and save through files and streams. Text
 * entering through these members is split at line breaks by StringReader, so an item never holds a
 * line break. CommaText first assigns Text and then re-parses each line as delimited fields,
 * replacing the list. The hiding members apply only through a StringList reference; calls through
 * List<string> reach the base methods.
 */
namespace QuariBex.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class StringList : List<string>
    {
        /// <summary>
        /// Read only by SaveToStream; Unicode means UTF-16 little endian.
        /// </summary>
        private StorageEncoding _storageEncoding = StorageEncoding.Unicode;
        private char            _delimiter       = ',';
        private char            _quoteChar       = '"';

        public StringList()
        {
        }

        public StringList(string strValue)
        {
            Text = strValue;
        }

        public StorageEncoding StorageEncoding
        {
            get => _storageEncoding;
            set => _storageEncoding = value;
        }

        public string DelimitedText { get; set; }

        public char Delimiter
        {
            get => _delimiter;
            set => _delimiter = value;
        }

        public char QuoteChar
        {
            get => _quoteChar;
            set => _quoteChar = value;
        }

        /// <summary>
        /// Joins items with Delimiter, doubling each QuoteChar, and wraps an item in quotes only
        /// when it contains the delimiter: items a, b,c and say "hi" give a,"b,c",say ""hi"".
        /// </summary>
        public string CommaText
        {
            get
            {
                var outputStrBuilder = new StringBuilder();

                foreach (var inputStr in this)
                {
                    var strBuilder   = new StringBuilder();
                    var hasDelimiter = false;

                    if (outputStrBuilder.Length > 0)
                    {
                        outputStrBuilder.Append(Delimiter);
                    }

                    foreach (var c in inputStr)
                    {
                        if (c == QuoteChar)
                        {
                            strBuilder.Append(value: new[] { QuoteChar, QuoteChar });
                        }
                        else
                        {
                            strBuilder.Append(value: c);
                        }

                        if (c == Delimiter)
                        {
                            hasDelimiter = true;
                        }
                    }

                    outputStrBuilder.Append(!hasDelimiter ? strBuilder.ToString() :
                                                                    QuoteChar + strBuilder.ToString() + QuoteChar);
                }

                return outputStrBuilder.ToString();
            }
            set
            {
                // Text splits the value into lines first, and each line is parsed on its own, so a
                // quoted field cannot span lines.
                Text = value;

                var outputStrings = new List<string>();

                foreach (var inputStr in this) // We go through the entire strings list
                {
                    var buffer        = new StringBuilder();
                    var hasQuotes     = false;
                    var foundCharBeforeDelimiter = false;

                    // Trace for a,"b,c": the first comma closes field a, the opening quote sets
                    // hasQuotes, the inner comma is kept as text, and the closing quote at the
                    // last position adds b,c. A leading delimiter adds an empty field, but a line
                    // ending in a delimiter, or a delimiter and spaces, adds no trailing one, and
                    // an empty line adds nothing.
                    for (int pos = 0; pos < inputStr.Length; pos++)
                    {
                        if (inputStr[pos] == ' ' && !foundCharBeforeDelimiter)
                        {
                            continue; // Ignore empty spaces in front of the string
                        }

                        // A doubled quote is checked before the opening-quote case, so it always
                        // yields one literal quote, even at the start of a field.
                        if (inputStr[pos] == QuoteChar && pos < inputStr.Length - 1 &&
                            inputStr[pos + 1] == QuoteChar)
                        {
                            buffer.Append(QuoteChar);
                            foundCharBeforeDelimiter = true;

                            // The second quote of the pair is used up here.
                            if (++pos == inputStr.Length - 1)
                            {
                                outputStrings.Add(buffer.ToString());
                            }

                            continue;
                        }

                        // A quote opens quoted mode only before any other character of the field;
                        // a later lone quote outside quotes falls through and is kept as text.
                        if (inputStr[pos] == QuoteChar && !hasQuotes && !foundCharBeforeDelimiter)
                        {
                            hasQuotes = true;
                            foundCharBeforeDelimiter = true;

                            continue;
                        }

                        // The closing quote itself is dropped; the field runs on to the next
                        // unquoted delimiter and is added here only when the quote is the line's
                        // last character.
                        if (inputStr[pos] == QuoteChar && hasQuotes)
                        {
                            if (pos == inputStr.Length - 1)
                            {
                                outputStrings.Add(buffer.ToString());
                            }

                            hasQuotes = false;

                            continue;
                        }

                        // Inside quotes a delimiter falls through and is appended as text; an
                        // unquoted delimiter at the last position is not appended.
                        if (pos == inputStr.Length - 1 || inputStr[pos] == Delimiter)
                        {
                            if (!hasQuotes)
                            {
                                if (pos == inputStr.Length - 1 && inputStr[pos] != Delimiter)
                                {
                                    buffer.Append(inputStr[pos]);
                                }

                                outputStrings.Add(buffer.ToString());
                                foundCharBeforeDelimiter = false;
                                buffer.Length            = 0; // Clears the buffer instead of creating a new one.

                                continue;
                            }
                        }

                        // An unclosed quote still ends at the line's last character, which adds
                        // the field without its opening quote.
                        buffer.Append(inputStr[pos]);

                        if (pos == inputStr.Length - 1)
                        {
                            outputStrings.Add(buffer.ToString());
                        }

                        foundCharBeforeDelimiter = true;
                    }
                }

                // Clearing waits until all lines are parsed, because the loop above reads them
                // from this same list.
                Clear();

                foreach (var outputStr in outputStrings) // All done, put the output list in the stringlist
                {
                    base.Add(outputStr);
                }
            }
        }

        public string Text
        {
            // Items are joined with Environment.NewLine and no break follows the last; an empty
            // list gives an empty string.
            get
            {
                var outputStrBuilder = new StringBuilder();

                for (int nCounter = 0; nCounter < Count; nCounter++)
                {
                    string outputStr = this[nCounter];

                    if (Count == 1 || nCounter == Count - 1)
                    {
                        outputStrBuilder.Append(value: outputStr);
                    }
                    else
                    {
                        outputStrBuilder.AppendLine(value: outputStr);
                    }
                }

                return outputStrBuilder.ToString();
            }
            // Null or empty input leaves the list empty; other values are split at CR, LF or CR
            // LF, and blank lines become empty items because Add stores an empty string as one
            // item.
            set
            {
                Clear();

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                using (var reader = new StringReader(s: value))
                {
                    while (reader.ReadLine() is { } line)
                    {
                        Add(strContent: line);
                    }
                }
            }
        }

        /// <summary>
        /// A value with line breaks replaces item nIndex with its first line and inserts the
        /// remaining lines right after it, shifting later items; an empty value yields no lines and
        /// leaves the item unchanged, and null throws ArgumentNullException.
        /// </summary>
        public new string this[int nIndex]
        {
            get => base[nIndex];
            set
            {
                using (var reader = new StringReader(s: value))
                {
                    int     counter = 0;
                    string inputStr;

                    while ((inputStr = reader.ReadLine()) != null)
                    {
                        if (counter == 0)
                        {
                            base[nIndex] = inputStr;
                        }
                        else
                        {
                            base.Insert(nIndex + counter, inputStr);
                        }

                        counter++;
                    }
                }
            }
        }

        /// <summary>
        ///     Loads values into the list from the specified path and filename.
        /// </summary>
        /// <param name="strPathName">A String that specifies the location and name of a file to load values form.</param>
        public virtual void LoadFromFile(string strPathName)
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (Stream loadData = new FileStream(path: strPathName,
                                                    mode: FileMode.Open,
                                                    access: FileAccess.Read,
                                                    share: FileShare.ReadWrite))
            {
                LoadFromStream(stream: loadData);
            }
        }

        /// <summary>
        ///     Replaces the list contents with the lines read from a stream, starting at its beginning.
        /// </summary>
        /// <param name="stream">
        ///     An object of type <see cref="Stream" /> to read the list contents from.
        /// </param>
        public virtual void LoadFromStream(Stream stream)
        {
            // Rewinding requires a seekable stream; a non-seekable one throws
            // NotSupportedException.
            stream.Position = 0;
            LoadFromStream(stream: stream, fAppend: false);
        }

        public virtual void LoadFromStream(Stream stream, bool fAppend)
        {
            if (!fAppend)
            {
                Clear();
            }

            // StreamReader detects a UTF-16 or UTF-32 byte order mark and otherwise reads UTF-8;
            // disposing the reader also closes the stream.
            using (TextReader reader = new StreamReader(stream: stream))
            {
                while (reader.ReadLine() is { } line)
                {
                    Add(strContent: line);
                }
            }
        }

        /// <summary>
        ///     Saves the list to file at the specified path. If the file already exists, it is overwritten.
        /// </summary>
        /// <param name="strPathName">A String that specifies the location and name of a file to save the object.</param>
        public virtual void SaveToFile(string strPathName)
        {
            using (Stream saveData = new FileStream(path: strPathName,
                                                    mode: FileMode.Create,
                                                    access: FileAccess.Write,
                                                    share: FileShare.None))
            {
                SaveToStream(stream: saveData);
            }
        }

        /// <summary>
        ///     Save the list contents to a stream. Strings should be separated by CR LF.
        /// </summary>
        /// <param name="stream">
        ///     Stream to save list contents to. For the length of this stream, string data should
        ///     be encoded as a string of bytes.
        /// </param>
        public virtual void SaveToStream(Stream stream)
        {
            // Truncating first keeps shorter content from leaving old bytes behind; the stream
            // must support seeking and writing.
            stream.SetLength(value: 0);
            Encoding encoding;

            switch (StorageEncoding)
            {
                case StorageEncoding.AnsiString:
                    encoding = new ASCIIEncoding();

                    break;
                case StorageEncoding.Utf8:
                    encoding = new UTF8Encoding();

                    break;
                case StorageEncoding.Utf7:
                    encoding = new UTF7Encoding();

                    break;
                case StorageEncoding.Unicode:
                    encoding = new UnicodeEncoding();

                    break;
                case StorageEncoding.Utf32:
                    encoding = new UTF32Encoding();

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // WriteLine ends every item, the last included, with the writer's newline, and loading
            // does not turn that final break into an extra item. Disposing the writer closes the
            // stream.
            using (TextWriter writer = new StreamWriter(stream: stream,
                                                        encoding: encoding))
            {
                foreach (string outputStr in this)
                {
                    writer.WriteLine(value: outputStr);
                }
            }
        }

        /// <summary>
        /// Lines are inserted in order from nIndex; an empty string inserts nothing and null throws
        /// ArgumentNullException, unlike Add.
        /// </summary>
        public void Insert(int nIndex, string strContent)
        {
            using (var reader = new StringReader(s: strContent))
            {
                int    counter = 0;
                string inputStr;

                while ((inputStr = reader.ReadLine()) != null)
                {
                    base.Insert(nIndex + counter, inputStr);
                    counter++;
                }
            }
        }

        public void Add(string strContent)
        {
            // An empty or null value still adds one empty item, which StringReader alone would not
            // produce; a multi-line value adds one item per line.
            if (string.IsNullOrEmpty(strContent))
            {
                base.Add("");
            }
            else
            {
                using (var reader = new StringReader(s: strContent))
                {
                    string inputStr;

                    while ((inputStr = reader.ReadLine()) != null)
                    {
                        base.Add(inputStr);
                    }
                }
            }
        }
    }
}
