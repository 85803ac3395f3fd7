using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuavoRix.CsvSupport.CsvReader
{
    /// <summary>
    /// Reads a CSV stream one line (row) at a time. A value may be enclosed in quote characters,
    /// and then holds separators, line breaks and doubled quotes (which stand for one quote).
    /// </summary>
    public class CsvReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly char _separator;
        private readonly char _quote;
        private readonly bool _leaveOpen;
        private readonly bool _readEmptyLines;
        private int _rowIndex;

        /// <param name="leaveOpen">When true, disposing the reader leaves the stream open.</param>
        /// <param name="readEmptyLines">When true, an empty line is returned as a row holding one
        /// empty value; when false, empty lines are skipped.</param>
        public CsvReader(Stream stream, char separator, char quote, bool leaveOpen, bool readEmptyLines)
        {
            _reader = new StreamReader(stream, Encoding.UTF8, true, 4096, leaveOpen);
            _separator = separator;
            _quote = quote;
            _leaveOpen = leaveOpen;
            _readEmptyLines = readEmptyLines;
        }

        /// <summary>
        /// The data error met in the row last read, or null when that row was well formed.
        /// </summary>
        public DataErrorCsvValue LastError { get; private set; }

        /// <summary>
        /// Reads the next row; false at the end of the stream. When the row is badly formed,
        /// LastError says where, and the values read up to that point are returned.
        /// </summary>
        public bool ReadLine(out List<CsvValue> values)
        {
            while (true)
            {
                LastError = null;
                values = new List<CsvValue>();

                if (_reader.Peek() < 0)
                    return false;

                var rowIndex = _rowIndex;
                var text = new StringBuilder();
                var quoted = false;
                var afterClosingQuote = false;
                var lineIsEmpty = true;

                while (true)
                {
                    var next = _reader.Read();

                    if (quoted)
                    {
                        if (next < 0)
                        {
                            LastError = new DataErrorCsvValue(text.ToString(), rowIndex, values.Count, CsvDataError.UnterminatedQuotedValue);
                            values.Add(LastError);
                            return true;
                        }
                        if (next == _quote)
                        {
                            if (_reader.Peek() == _quote)
                            {
                                _reader.Read();
                                text.Append(_quote);
                            }
                            else
                            {
                                quoted = false;
                                afterClosingQuote = true;
                            }
                        }
                        else
                        {
                            if (next == '\n')
                                _rowIndex++;
                            text.Append((char)next);
                        }
                        continue;
                    }

                    if (next < 0 || next == '\n' || next == '\r')
                    {
                        if (next == '\r' && _reader.Peek() == '\n')
                            _reader.Read();
                        _rowIndex++;
                        break;
                    }

                    lineIsEmpty = false;

                    if (next == _separator)
                    {
                        values.Add(new CsvValue(text.ToString(), rowIndex, values.Count));
                        text.Clear();
                        afterClosingQuote = false;
                    }
                    else if (afterClosingQuote)
                    {
                        text.Append((char)next);
                        LastError = new DataErrorCsvValue(text.ToString(), rowIndex, values.Count, CsvDataError.CharactersAfterClosingQuote);
                    }
                    else if (next == _quote && text.Length == 0)
                    {
                        quoted = true;
                    }
                    else
                    {
                        text.Append((char)next);
                    }
                }

                if (lineIsEmpty && !_readEmptyLines)
                    continue;

                values.Add(new CsvValue(text.ToString(), rowIndex, values.Count));
                return true;
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
