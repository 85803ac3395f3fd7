/*
 * A numeric spin box that shows its value with an optional prefix and suffix text around it.
 * Whenever the text is parsed, RemoveAffixes first strips a leading Prefix and trailing Suffix so
 * only the number remains. UpdateEditText then writes Prefix, Value and Suffix back. ChangingText
 * is set before each Text change so the base control does not count it as a user edit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal class AffixNumericUpDown : NumericUpDown
{
    private string _beforeText;
    private string _afterText;

    [Browsable(true)]
    [DefaultValue("")]
    public string Prefix
    {
        get
        {
            return _beforeText;
        }
        set
        {
            _beforeText = value;
        }
    }

    [Browsable(true)]
    [DefaultValue("")]
    public string Suffix
    {
        get
        {
            return _afterText;
        }
        set
        {
            _afterText = value;
        }
    }
    protected override void ValidateEditText()
    {
        RemoveAffixes();
        ParseEditText();
        UpdateEditText();
    }

    protected override void UpdateEditText()
    {

        // When the user typed, the digits are parsed into Value before reformatting; otherwise the
        // current Value is simply redisplayed with its affixes.
        if (this.UserEdit)
        {
            RemoveAffixes();
            ParseEditText();
        }

        this.ChangingText = true;
        this.Text = String.Format("{0}{1}{2}", Prefix, Value, Suffix);
    }

    private void RemoveAffixes()
    {
        string text = this.Text ?? String.Empty;
        // Ordinal matching; example: Prefix "$", Suffix " V", text "$12 V" becomes "12".
        if (!String.IsNullOrEmpty(Prefix) && text.StartsWith(Prefix, StringComparison.Ordinal))
        {
            text = text.Substring(Prefix.Length);
        }
        if (!String.IsNullOrEmpty(Suffix) && text.EndsWith(Suffix, StringComparison.Ordinal))
        {
            text = text.Substring(0, text.Length - Suffix.Length);
        }
        // Text is only reassigned when an affix was actually removed.
        if (text != this.Text)
        {
            this.ChangingText = true;
            this.Text = text;
        }
    }
}
