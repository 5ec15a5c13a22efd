/*
 * Wraps another TextWriter and flushes it after every string Write or WriteLine, so text appears
 * immediately. Encoding, newline and format provider come from the wrapped writer, and other
 * overloads go through TextWriter's base versions.
 */
using System;
using System.IO;
using System.Text;

namespace CydaLio
{
    public class TextWriterUnbuffered : TextWriter
    {
        private TextWriter _output;

        public TextWriterUnbuffered(TextWriter output)
        {
            _output = output;
        }
        
        public override Encoding Encoding
        {
            get { return _output.Encoding; }
        }

        public override string NewLine
        {
            get { return _output.NewLine; }
            set { _output.NewLine = value; }
        }

        public override IFormatProvider FormatProvider
        {
            get { return _output.FormatProvider; }
        }

        public override void WriteLine(string value)
        {
            _output.WriteLine(value);
            _output.Flush();
        }

        public override void Write(string value)
        {
            _output.Write(value);
            _output.Flush();
        }
    }
}
