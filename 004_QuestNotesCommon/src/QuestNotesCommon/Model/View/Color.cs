/*
 * An ARGB color value with equality, hex parsing and hex formatting. FromColorCode expands the
 * short and 6-digit forms to 8 digits and then splits one 32-bit number into bytes. ToString keeps
 * the alpha byte, but ToColorCode drops it.
 */
using System;
using System.Globalization;

namespace QuestNotesCommon.Model.View
{
    /// <summary>
    /// 表示に使う色（ARGB）
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        /// <summary>
        /// 不透明の黒で初期化する
        /// </summary>
        public Color()
        {
            // Only an explicit new Color() runs this; default(Color) and array elements skip it
            // and stay all zero, which is transparent black.
            A = 255;
            R = 0;
            G = 0;
            B = 0;
        }

        /// <summary>
        /// 赤・緑・青・不透明度を指定して初期化する
        /// </summary>
        public Color(byte r, byte g, byte b, byte a)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// 透明
        /// </summary>
        public static Color Transparent
        {
            // The transparent value has white channels, so it is not equal to default(Color),
            // whose channels are all zero.
            get { return new Color { A = 0, R = 255, G = 255, B = 255 }; }
        }

        /// <summary>
        /// 不透明度
        /// </summary>
        public byte A { get; set; }

        /// <summary>
        /// 赤
        /// </summary>
        public byte R { get; set; }

        /// <summary>
        /// 緑
        /// </summary>
        public byte G { get; set; }

        /// <summary>
        /// 青
        /// </summary>
        public byte B { get; set; }

        /// <summary>
        /// カラーコード（#RRGGBB、#AARRGGBB、#RGB）から色を作る。読めない場合は透明
        /// </summary>
        public static Color FromColorCode(string colorCode)
        {
            if (string.IsNullOrEmpty(colorCode))
            {
                return Transparent;
            }
            var code = colorCode.Trim().TrimStart('#');
            if (code.Length == 3)
            {
                // Each digit is doubled: "#F80" becomes "FF8800".
                code = string.Concat(code[0], code[0], code[1], code[1], code[2], code[2]);
            }
            if (code.Length == 6)
            {
                // Six digits are treated as opaque: "FF8800" becomes "FFFF8800", which gives
                // A=255, R=255, G=136, B=0.
                code = "FF" + code;
            }
            uint value;
            // Any other length, such as 4 or 5 digits, or a non-hex character gives Transparent
            // instead of an error.
            if (code.Length != 8 || !uint.TryParse(code, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return Transparent;
            }
            return new Color
            {
                A = (byte)((value >> 24) & 0xFF),
                R = (byte)((value >> 16) & 0xFF),
                G = (byte)((value >> 8) & 0xFF),
                B = (byte)(value & 0xFF),
            };
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            // Each channel occupies its own byte, so different colors never share a hash; opaque
            // colors come out negative because of the sign bit.
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// #RRGGBB 形式のカラーコード（不透明度は含まない）
        /// </summary>
        public string ToColorCode()
        {
            // Alpha is dropped, so a half-transparent red and an opaque red give the same code.
            return string.Format("#{0:X2}{1:X2}{2:X2}", R, G, B);
        }

        /// <summary>
        /// #AARRGGBB 形式のカラーコード
        /// </summary>
        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }
}
