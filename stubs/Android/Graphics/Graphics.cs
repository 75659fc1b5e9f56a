// Stand-in for Android.Graphics and Android.Graphics.Drawables: plain objects, no pixels.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>Stand-in for Android's Color (ARGB).</summary>
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public int ToArgb() => _argb;

        public static implicit operator int(Color c) => c._argb;

        public static Color Black => new Color(unchecked((int)0xff000000));

        public static Color White => new Color(unchecked((int)0xffffffff));

        public static Color Gray => new Color(unchecked((int)0xff888888));

        public static Color LightGray => new Color(unchecked((int)0xffcccccc));

        public static Color DarkGray => new Color(unchecked((int)0xff444444));

        public static Color Red => new Color(unchecked((int)0xffff0000));

        /// <summary>Parses #RGB, #ARGB, #RRGGBB and #AARRGGBB.</summary>
        public static Color ParseColor(string text)
        {
            // Unlike Android's Color.ParseColor, which needs the leading '#' and takes only
            // #RRGGBB, #AARRGGBB or a color name, this stub also takes three- and four-digit
            // forms, works without '#', trims spaces and rejects names; bad text throws
            // FormatException from uint.Parse instead of IllegalArgumentException.
            var hex = text.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = "";
                foreach (var c in hex)
                {
                    expanded += new string(c, 2);
                }
                hex = expanded;
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
            {
                value |= 0xff000000;
            }
            return new Color(unchecked((int)value));
        }

        public override string ToString() => "#" + ((uint)_argb).ToString("x8");
    }

    /// <summary>Stand-in for android.graphics.Bitmap: a size and what was drawn on it.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal readonly List<string> Drawn = new List<string>();

        internal Bitmap(int width, int height, string source)
        {
            Width = width;
            Height = height;
            Source = source;
        }

        public int Width { get; }

        public int Height { get; }

        internal string Source { get; }

        public Bitmap Copy(Config config, bool isMutable)
        {
            var copy = new Bitmap(Width, Height, Source);
            copy.Drawn.AddRange(Drawn);
            return copy;
        }

        public override string ToString() => "bitmap(" + (Source ?? Width + "x" + Height) + (Drawn.Count > 0 ? " " + string.Join(" ", Drawn) : "") + ")";

        /// <summary>Stand-in of the pixel formats.</summary>
        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }
    }

    /// <summary>Stand-in for android.graphics.BitmapFactory.</summary>
    public static class BitmapFactory
    {
        /// <summary>
        /// Every resource decodes here to a 48x48 bitmap named after its resource entry, whereas
        /// Android gives the image's real size.
        /// </summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id) => new Bitmap(48, 48, Content.Res.Resources.EntryName(id));
    }

    /// <summary>Stand-in for android.graphics.Canvas: records drawn text on its bitmap.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public void DrawText(string text, float x, float y, Paint paint) => _bitmap?.Drawn.Add(text);
    }

    /// <summary>Stand-in for android.graphics.Paint.</summary>
    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        /// <summary>
        /// Starts as the zero, fully transparent color here, while a new Android Paint starts as
        /// opaque black.
        /// </summary>
        public Color Color { get; set; }

        public float TextSize { get; set; }

        public Align TextAlign { get; set; }

        /// <summary>Stand-in of the text alignments.</summary>
        public enum Align
        {
            Left,
            Center,
            Right
        }
    }

    /// <summary>Stand-in for android.graphics.Typeface.</summary>
    public class Typeface : Java.Lang.Object
    {
        public static readonly Typeface Default = new Typeface();

        public static readonly Typeface DefaultBold = new Typeface();
    }

    /// <summary>Stand-in of the typeface styles.</summary>
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Stand-in for android.graphics.drawable.Drawable: names the resource it came from.</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable()
        {
        }

        internal Drawable(string name)
        {
            Name = name;
        }

        internal string Name { get; set; }

        internal static Drawable FromId(int id) => id == 0 ? null : new Drawable(Content.Res.Resources.EntryName(id));

        public override string ToString() => Name ?? GetType().Name;
    }

    /// <summary>Stand-in for android.graphics.drawable.BitmapDrawable.</summary>
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
            Name = bitmap?.ToString();
        }

        public Bitmap Bitmap { get; }
    }

    /// <summary>Stand-in for android.graphics.drawable.StateListDrawable.</summary>
    public class StateListDrawable : Drawable
    {
    }

    /// <summary>Stand-in for android.graphics.drawable.ColorDrawable.</summary>
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Name = color.ToString();
        }
    }
}
