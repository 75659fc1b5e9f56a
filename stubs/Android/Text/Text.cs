// Stand-in for Android.Text and Android.Text.Style: text with spans kept as plain text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;

namespace Android.Text
{
    /// <summary>Stand-in of the span flags.</summary>
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        InclusiveExclusive = 17,
        InclusiveInclusive = 18
    }

    /// <summary>Stand-in for android.text.Editable.</summary>
    public interface IEditable : ISpanned
    {
    }

    /// <summary>Stand-in for android.text.SpannableStringBuilder: the text; spans are kept but not drawn.</summary>
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly System.Text.StringBuilder _text;
        readonly List<object> _spans = new List<object>();

        public SpannableStringBuilder() : this("")
        {
        }

        public SpannableStringBuilder(string text)
        {
            _text = new System.Text.StringBuilder(text ?? "");
        }

        public SpannableStringBuilder Append(string text)
        {
            _text.Append(text);
            return this;
        }

        /// <summary>
        /// The span's range and flags are dropped, and only the span object is kept, so spans
        /// cannot be queried by position as they can on Android.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => _spans.Add(what);

        public int Length() => _text.Length;

        public IEnumerator<char> GetEnumerator() => _text.ToString().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _text.ToString();
    }

    /// <summary>Stand-in for android.text.InputFilter.</summary>
    public interface IInputFilter
    {
        Java.Lang.ICharSequence Filter(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Stand-in for android.text.Spanned.</summary>
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    /// <summary>Stand-in for InputFilter.LengthFilter: keeps at most Max characters.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public Java.Lang.ICharSequence Filter(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep >= end - start)
            {
                return null;
            }
            return new Java.Lang.String(keep <= 0 ? "" : source.ToString().Substring(start, keep));
        }
    }

    /// <summary>Stand-in of EditText.TextChanged's arguments.</summary>
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    /// <summary>Stand-in for android.text.Html: tags dropped, entities decoded.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The flags are ignored, so legacy and compact modes give the same text. A break tag or a
        /// closing paragraph tag becomes a single newline, and the other tags are removed.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? "", @"<\s*br\s*/?\s*>|</\s*p\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return new Spanned(WebUtility.HtmlDecode(text));
        }

        sealed class Spanned : SpannableStringBuilder, ISpanned
        {
            public Spanned(string text) : base(text)
            {
            }
        }
    }

    /// <summary>Stand-in of Html's flags.</summary>
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63
    }
}

namespace Android.Text.Style
{
    /// <summary>Stand-in for CharacterStyle, the base of the spans.</summary>
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    /// <summary>Stand-in for ForegroundColorSpan.</summary>
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public Color ForegroundColor { get; }
    }

    /// <summary>Stand-in for StyleSpan.</summary>
    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }

    /// <summary>Stand-in for RelativeSizeSpan.</summary>
    public class RelativeSizeSpan : CharacterStyle
    {
        public RelativeSizeSpan(float proportion)
        {
            SizeChange = proportion;
        }

        public float SizeChange { get; }
    }

    /// <summary>Stand-in for SubscriptSpan.</summary>
    public class SubscriptSpan : CharacterStyle
    {
    }
}
