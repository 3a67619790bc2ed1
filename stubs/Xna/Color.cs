// Stand-in for the XNA Framework 3.1 (see README.md): the Color struct, as XNA 3.1 has it in
// Microsoft.Xna.Framework.Graphics. Float channels (0..1) are rounded to bytes, so a colour built
// from k / 255 values gives back exactly k.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// An 8-bit RGBA colour, packed as A8R8G8B8 like XNA 3.1's.
    /// </summary>
    [Serializable]
    public struct Color
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        public Color(Vector3 vector)
            : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), (byte)255)
        {
        }

        /// <summary>The same colour with another alpha.</summary>
        public Color(Color rgb, byte a)
            : this(rgb.R, rgb.G, rgb.B, a)
        {
        }

        #region Channels

        public byte R
        {
            get { return (byte)(packedValue >> 16); }
            set { packedValue = (packedValue & 0xFF00FFFFu) | ((uint)value << 16); }
        }

        public byte G
        {
            get { return (byte)(packedValue >> 8); }
            set { packedValue = (packedValue & 0xFFFF00FFu) | ((uint)value << 8); }
        }

        public byte B
        {
            get { return (byte)packedValue; }
            set { packedValue = (packedValue & 0xFFFFFF00u) | value; }
        }

        public byte A
        {
            get { return (byte)(packedValue >> 24); }
            set { packedValue = (packedValue & 0x00FFFFFFu) | ((uint)value << 24); }
        }

        /// <summary>The colour as 0xAARRGGBB.</summary>
        public uint PackedValue
        {
            get { return packedValue; }
            set { packedValue = value; }
        }

        #endregion

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        /// <summary>Clamps a 0..1 channel and rounds it to the nearest byte (NaN gives 0).</summary>
        private static byte ToByte(float value)
        {
            if (!(value > 0f))
            {
                return 0;
            }
            if (value >= 1f)
            {
                return 255;
            }
            return (byte)(value * 255f + 0.5f);
        }

        #region Named colours

        public static Color Black
        {
            get { return new Color(0, 0, 0); }
        }

        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        public static Color Yellow
        {
            get { return new Color(255, 255, 0); }
        }

        public static Color LightGreen
        {
            get { return new Color(144, 238, 144); }
        }

        #endregion
    }
}
