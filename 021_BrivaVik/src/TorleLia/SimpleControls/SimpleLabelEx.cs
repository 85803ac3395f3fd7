/*
 * A label that keeps the text exactly as given and, when word wrap is on, hands the base
 * SimpleLabel a copy with line breaks inserted. Each line is filled word by word, measuring it
 * with the label's Graphics and Font against the current width. The wrapped copy is rebuilt
 * whenever Text is set, WordWrap changes or the label is resized. The label also adds a typed Tag,
 * and the non-generic subclass fixes its type to Object.
 */
using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using QuavoRix;
using SimpleControls;

namespace TorleLia.SimpleControls
{
    public class SimpleLabelEx : SimpleLabelEx<Object>
    {
        public SimpleLabelEx ( string text )
            : base ( text )
        {
        }

        public SimpleLabelEx ( ISimpleContainer parent, string text, Font font )
            : base ( parent, text, font )
        {
        }
    }

    public class SimpleLabelEx<T> : SimpleLabel
    {
        /// <summary>
        /// Holds the unwrapped text; base.Text may hold the wrapped copy.
        /// </summary>
        private string textValue;
        private T tagValue;

        public SimpleLabelEx ( string text )
        {
            Text = text;
        }

        public SimpleLabelEx ( ISimpleContainer parent, string text, Font font )
            : base ( parent, text, font )
        {
            Text = text;
        }

        public T Tag
        {
            get
            {
                return tagValue;
            }
            set
            {
                tagValue = value;
            }
        }

        public string Text
        {
            // Reads return the unwrapped text, not the wrapped copy in base.Text.
            get { return textValue; }
            set
            {
                textValue = value;
                base.Text = WordWrap
                    ? WrapText ( textValue, Size.Width )
                    : textValue;
            }
        }

        public bool WordWrap
        {
            get
            {
                return base.WordWrap;
            }
            set
            {
                base.WordWrap = value;
                // Reassigns the stored text so that base.Text matches the new wrap mode.
                Text = textValue;
            }
        }

        private string WrapText ( string input, int width )
        {
            StringBuilder lines = new StringBuilder ();
            // Collapses every run of whitespace, including line breaks, into one space; "a\n\n b"
            // becomes "a b", so line breaks already in the text are lost.
            input = Regex.Replace ( input, @"\s+", " " ).Trim ();
            string[] words = input.Split ( " ".ToCharArray (), StringSplitOptions.RemoveEmptyEntries );
            string line = string.Empty;
            Graphics graphics = CreateGraphics ();
            if ( graphics == null )
            {
                // Without a Graphics object, the text is returned with its spacing normalized but
                // no breaks added.
                return input;
            }
            foreach ( string word in words )
            {
                // For the first word the line is empty, so the guess has a leading space, such as
                // " word"; the Trim on the next guess removes it.
                string guess = string.Format ( "{0} {1}", line.Trim (), word.Trim () );
                if ( graphics.MeasureString ( guess, this.Font ).Width > width )
                {
                    // The current line is flushed and the word starts a new one. If a first word
                    // alone is wider than the width, an empty line is appended before it.
                    lines.AppendLine ( line );
                    line = word;
                }
                else
                {
                    line = guess;
                }
            }
            // Flushes the last line, so the result ends with a line break.
            lines.AppendLine ( line );
            return lines.ToString ();
        }

        protected override void OnResize ( EventArgs args )
        {
            // Re-wraps the text against the new width before the base resize handling runs.
            Text = this.textValue;
            base.OnResize ( args );
        }
    }
}
