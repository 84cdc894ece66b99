using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents RGB color.
    /// </summary>
    public class PdfRgbColor : PdfColor
    {
        /// <summary>
        /// Components are stored as bytes, so every channel stays within 0-255 and needs no range
        /// check.
        /// </summary>
        private byte r;
        private byte g;
        private byte b;

        /// <summary>
        /// Initializes a new instance of PdfRgbColor class.
        /// </summary>
        public PdfRgbColor()
            : base(new PdfRgbColorSpace())
        {
        }

        /// <summary>
        /// Initializes a new instance of PdfRgbColor class.
        /// </summary>
        /// <param name="r">A color component value for red: 0-255.</param>
        /// <param name="g">A color component value for green: 0-255.</param>
        /// <param name="b">A color component value for blue: 0-255.</param>
        public PdfRgbColor(byte r, byte g, byte b)
            : this()
        {
            // The parameterless constructor has already set the RGB color space, so only the
            // components are assigned here.
            this.r = r;
            this.g = g;
            this.b = b;
        }

        /// <summary>
        /// Gets or sets the value for red color component.
        /// </summary>
        public byte R
        {
            get
            {
                return this.r;
            }
            set
            {
                this.r = value;
            }
        }

        /// <summary>
        /// Gets or sets the value for green color component.
        /// </summary>
        public byte G
        {
            get
            {
                return this.g;
            }
            set
            {
                this.g = value;
            }
        }

        /// <summary>
        /// Gets or sets the value for blue color component.
        /// </summary>
        public byte B
        {
            get
            {
                return this.b;
            }
            set
            {
                this.b = value;
            }
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current PdfRgbColor.
        /// </summary>
        /// <param name="obj">Object to compare with current PdfRgbColor.</param>
        public override bool Equals(object obj)
        {
            // Any non-RGB color, or null, is never equal, even if it would convert to the same RGB
            // values.
            PdfRgbColor other = obj as PdfRgbColor;
            if (other == null)
            {
                return false;
            }
            if (other.R == this.r && other.G == this.g && other.B == this.b)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the HashCode of this PdfRgbColor instance.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.r << 16 + this.g << 8 + this.b).GetHashCode();
        }

        /// <summary>
        /// Initializes a new instance of PdfRgbColor class with the same color component values as current instance.
        /// </summary>
        public override PdfColor Copy()
        {
            // Returns a new instance, so changing the copy's components does not affect this
            // color.
            return new PdfRgbColor(r, g, b);
        }

        /// <summary>
        /// Returns converted color to RGB color space. If color space of this color is RGB, then it returns its self.
        /// </summary>
        public override PdfRgbColor ToRgbColor()
        {
            // Returns this instance, not a copy, so setting R, G or B on the result also changes
            // this color.
            return this;
        }

        /// <summary>
        /// Writes three components scaled to 0.0-1.0 starting at the given index and returns how
        /// many were written. For example, r = 255 gives 1.0 and r = 51 gives 0.2. The array needs
        /// at least three free slots from that index.
        /// </summary>
        internal override int WriteComponents(double[] buffer, int offset)
        {
            buffer[offset] = this.r / 255.0;
            buffer[offset + 1] = this.g / 255.0;
            buffer[offset + 2] = this.b / 255.0;
            return 3;
        }

        /// <summary>
        /// Alice blue.
        /// </summary>
        public static PdfRgbColor AliceBlue { get { return new PdfRgbColor(240, 248, 255); } }

        /// <summary>
        /// Antique white.
        /// </summary>
        public static PdfRgbColor AntiqueWhite { get { return new PdfRgbColor(250, 235, 215); } }

        /// <summary>
        /// Aqua.
        /// </summary>
        public static PdfRgbColor Aqua { get { return new PdfRgbColor(0, 255, 255); } }

        /// <summary>
        /// Aquamarine.
        /// </summary>
        public static PdfRgbColor Aquamarine { get { return new PdfRgbColor(127, 255, 212); } }

        /// <summary>
        /// Azure.
        /// </summary>
        public static PdfRgbColor Azure { get { return new PdfRgbColor(240, 255, 255); } }

        /// <summary>
        /// Beige.
        /// </summary>
        public static PdfRgbColor Beige { get { return new PdfRgbColor(245, 245, 220); } }

        /// <summary>
        /// Bisque.
        /// </summary>
        public static PdfRgbColor Bisque { get { return new PdfRgbColor(255, 228, 196); } }

        /// <summary>
        /// Black.
        /// </summary>
        public static PdfRgbColor Black { get { return new PdfRgbColor(0, 0, 0); } }

        /// <summary>
        /// Blanched almond.
        /// </summary>
        public static PdfRgbColor BlanchedAlmond { get { return new PdfRgbColor(255, 235, 205); } }

        /// <summary>
        /// Blue.
        /// </summary>
        public static PdfRgbColor Blue { get { return new PdfRgbColor(0, 0, 255); } }

        /// <summary>
        /// Blue violet.
        /// </summary>
        public static PdfRgbColor BlueViolet { get { return new PdfRgbColor(138, 43, 226); } }

        /// <summary>
        /// Brown.
        /// </summary>
        public static PdfRgbColor Brown { get { return new PdfRgbColor(165, 42, 42); } }

        /// <summary>
        /// Burly wood.
        /// </summary>
        public static PdfRgbColor BurlyWood { get { return new PdfRgbColor(222, 184, 135); } }

        /// <summary>
        /// Cadet blue.
        /// </summary>
        public static PdfRgbColor CadetBlue { get { return new PdfRgbColor(95, 158, 160); } }

        /// <summary>
        /// Chartreuse.
        /// </summary>
        public static PdfRgbColor Chartreuse { get { return new PdfRgbColor(127, 255, 0); } }

        /// <summary>
        /// Chocolate.
        /// </summary>
        public static PdfRgbColor Chocolate { get { return new PdfRgbColor(210, 105, 30); } }

        /// <summary>
        /// Coral.
        /// </summary>
        public static PdfRgbColor Coral { get { return new PdfRgbColor(255, 127, 80); } }

        /// <summary>
        /// Cornflower blue.
        /// </summary>
        public static PdfRgbColor CornflowerBlue { get { return new PdfRgbColor(100, 149, 237); } }

        /// <summary>
        /// Cornsilk.
        /// </summary>
        public static PdfRgbColor Cornsilk { get { return new PdfRgbColor(255, 248, 220); } }

        /// <summary>
        /// Crimson.
        /// </summary>
        public static PdfRgbColor Crimson { get { return new PdfRgbColor(220, 20, 60); } }

        /// <summary>
        /// Cyan.
        /// </summary>
        public static PdfRgbColor Cyan { get { return new PdfRgbColor(0, 255, 255); } }

        /// <summary>
        /// Dark blue.
        /// </summary>
        public static PdfRgbColor DarkBlue { get { return new PdfRgbColor(0, 0, 139); } }

        /// <summary>
        /// Dark cyan.
        /// </summary>
        public static PdfRgbColor DarkCyan { get { return new PdfRgbColor(0, 139, 139); } }

        /// <summary>
        /// Dark goldenrod.
        /// </summary>
        public static PdfRgbColor DarkGoldenrod { get { return new PdfRgbColor(184, 134, 11); } }

        /// <summary>
        /// Dark gray.
        /// </summary>
        public static PdfRgbColor DarkGray { get { return new PdfRgbColor(169, 169, 169); } }

        /// <summary>
        /// Dark green.
        /// </summary>
        public static PdfRgbColor DarkGreen { get { return new PdfRgbColor(0, 100, 0); } }

        /// <summary>
        /// Dark khaki.
        /// </summary>
        public static PdfRgbColor DarkKhaki { get { return new PdfRgbColor(189, 183, 107); } }

        /// <summary>
        /// Dark magenta.
        /// </summary>
        public static PdfRgbColor DarkMagenta { get { return new PdfRgbColor(139, 0, 139); } }

        /// <summary>
        /// Dark olive green.
        /// </summary>
        public static PdfRgbColor DarkOliveGreen { get { return new PdfRgbColor(85, 107, 47); } }

        /// <summary>
        /// Dark orange.
        /// </summary>
        public static PdfRgbColor DarkOrange { get { return new PdfRgbColor(255, 140, 0); } }

        /// <summary>
        /// Dark orchid.
        /// </summary>
        public static PdfRgbColor DarkOrchid { get { return new PdfRgbColor(153, 50, 204); } }

        /// <summary>
        /// Dark red.
        /// </summary>
        public static PdfRgbColor DarkRed { get { return new PdfRgbColor(139, 0, 0); } }

        /// <summary>
        /// Dark salmon.
        /// </summary>
        public static PdfRgbColor DarkSalmon { get { return new PdfRgbColor(233, 150, 122); } }

        /// <summary>
        /// Dark sea green.
        /// </summary>
        public static PdfRgbColor DarkSeaGreen { get { return new PdfRgbColor(143, 188, 139); } }

        /// <summary>
        /// Dark slate blue.
        /// </summary>
        public static PdfRgbColor DarkSlateBlue { get { return new PdfRgbColor(72, 61, 139); } }

        /// <summary>
        /// Dark slate gray.
        /// </summary>
        public static PdfRgbColor DarkSlateGray { get { return new PdfRgbColor(47, 79, 79); } }

        /// <summary>
        /// Dark turquoise.
        /// </summary>
        public static PdfRgbColor DarkTurquoise { get { return new PdfRgbColor(0, 206, 209); } }

        /// <summary>
        /// Dark violet.
        /// </summary>
        public static PdfRgbColor DarkViolet { get { return new PdfRgbColor(148, 0, 211); } }

        /// <summary>
        /// Deep pink.
        /// </summary>
        public static PdfRgbColor DeepPink { get { return new PdfRgbColor(255, 20, 147); } }

        /// <summary>
        /// Deep sky blue.
        /// </summary>
        public static PdfRgbColor DeepSkyBlue { get { return new PdfRgbColor(0, 191, 255); } }

        /// <summary>
        /// Dim gray.
        /// </summary>
        public static PdfRgbColor DimGray { get { return new PdfRgbColor(105, 105, 105); } }

        /// <summary>
        /// Dodger blue.
        /// </summary>
        public static PdfRgbColor DodgerBlue { get { return new PdfRgbColor(30, 144, 255); } }

        /// <summary>
        /// Fire brick.
        /// </summary>
        public static PdfRgbColor Firebrick { get { return new PdfRgbColor(178, 34, 34); } }

        /// <summary>
        /// Floral white.
        /// </summary>
        public static PdfRgbColor FloralWhite { get { return new PdfRgbColor(255, 250, 240); } }

        /// <summary>
        /// Forest green.
        /// </summary>
        public static PdfRgbColor ForestGreen { get { return new PdfRgbColor(34, 139, 34); } }

        /// <summary>
        /// Fuchsia.
        /// </summary>
        public static PdfRgbColor Fuchsia { get { return new PdfRgbColor(255, 0, 255); } }

        /// <summary>
        /// Gainsboro.
        /// </summary>
        public static PdfRgbColor Gainsboro { get { return new PdfRgbColor(220, 220, 220); } }

        /// <summary>
        /// Ghost white.
        /// </summary>
        public static PdfRgbColor GhostWhite { get { return new PdfRgbColor(248, 248, 255); } }

        /// <summary>
        /// Gold.
        /// </summary>
        public static PdfRgbColor Gold { get { return new PdfRgbColor(255, 215, 0); } }

        /// <summary>
        /// Goldenrod.
        /// </summary>
        public static PdfRgbColor Goldenrod { get { return new PdfRgbColor(218, 165, 32); } }

        /// <summary>
        /// Gray.
        /// </summary>
        public static PdfRgbColor Gray { get { return new PdfRgbColor(128, 128, 128); } }

        /// <summary>
        /// Green.
        /// </summary>
        public static PdfRgbColor Green { get { return new PdfRgbColor(0, 128, 0); } }

        /// <summary>
        /// Green yellow.
        /// </summary>
        public static PdfRgbColor GreenYellow { get { return new PdfRgbColor(173, 255, 47); } }

        /// <summary>
        /// Honeydew.
        /// </summary>
        public static PdfRgbColor Honeydew { get { return new PdfRgbColor(240, 255, 240); } }

        /// <summary>
        /// Hot pink.
        /// </summary>
        public static PdfRgbColor HotPink { get { return new PdfRgbColor(255, 105, 180); } }

        /// <summary>
        /// Indian red.
        /// </summary>
        public static PdfRgbColor IndianRed { get { return new PdfRgbColor(205, 92, 92); } }

        /// <summary>
        /// Indigo.
        /// </summary>
        public static PdfRgbColor Indigo { get { return new PdfRgbColor(75, 0, 130); } }

        /// <summary>
        /// Ivory.
        /// </summary>
        public static PdfRgbColor Ivory { get { return new PdfRgbColor(255, 255, 240); } }

        /// <summary>
        /// Khaki.
        /// </summary>
        public static PdfRgbColor Khaki { get { return new PdfRgbColor(240, 230, 140); } }

        /// <summary>
        /// Lavender.
        /// </summary>
        public static PdfRgbColor Lavender { get { return new PdfRgbColor(230, 230, 250); } }

        /// <summary>
        /// Lavender blush.
        /// </summary>
        public static PdfRgbColor LavenderBlush { get { return new PdfRgbColor(255, 240, 245); } }

        /// <summary>
        /// Lawn green.
        /// </summary>
        public static PdfRgbColor LawnGreen { get { return new PdfRgbColor(124, 252, 0); } }

        /// <summary>
        /// Lemon chiffon.
        /// </summary>
        public static PdfRgbColor LemonChiffon { get { return new PdfRgbColor(255, 250, 205); } }

        /// <summary>
        /// Light blue.
        /// </summary>
        public static PdfRgbColor LightBlue { get { return new PdfRgbColor(173, 216, 230); } }

        /// <summary>
        /// Light coral.
        /// </summary>
        public static PdfRgbColor LightCoral { get { return new PdfRgbColor(240, 128, 128); } }

        /// <summary>
        /// Light cyan.
        /// </summary>
        public static PdfRgbColor LightCyan { get { return new PdfRgbColor(224, 255, 255); } }

        /// <summary>
        /// Light goldenrod yellow.
        /// </summary>
        public static PdfRgbColor LightGoldenrodYellow { get { return new PdfRgbColor(250, 250, 210); } }

        /// <summary>
        /// Light green.
        /// </summary>
        public static PdfRgbColor LightGreen { get { return new PdfRgbColor(144, 238, 144); } }

        /// <summary>
        /// Light gray.
        /// </summary>
        public static PdfRgbColor LightGray { get { return new PdfRgbColor(211, 211, 211); } }

        /// <summary>
        /// Light pink.
        /// </summary>
        public static PdfRgbColor LightPink { get { return new PdfRgbColor(255, 182, 193); } }

        /// <summary>
        /// Light salmon.
        /// </summary>
        public static PdfRgbColor LightSalmon { get { return new PdfRgbColor(255, 160, 122); } }

        /// <summary>
        /// Light sea green.
        /// </summary>
        public static PdfRgbColor LightSeaGreen { get { return new PdfRgbColor(32, 178, 170); } }

        /// <summary>
        /// Light sky blue.
        /// </summary>
        public static PdfRgbColor LightSkyBlue { get { return new PdfRgbColor(135, 206, 250); } }

        /// <summary>
        /// Light slate gray.
        /// </summary>
        public static PdfRgbColor LightSlateGray { get { return new PdfRgbColor(119, 136, 153); } }

        /// <summary>
        /// Light steel blue.
        /// </summary>
        public static PdfRgbColor LightSteelBlue { get { return new PdfRgbColor(176, 196, 222); } }

        /// <summary>
        /// Light yellow.
        /// </summary>
        public static PdfRgbColor LightYellow { get { return new PdfRgbColor(255, 255, 224); } }

        /// <summary>
        /// Lime.
        /// </summary>
        public static PdfRgbColor Lime { get { return new PdfRgbColor(0, 255, 0); } }

        /// <summary>
        /// Lime green.
        /// </summary>
        public static PdfRgbColor LimeGreen { get { return new PdfRgbColor(50, 205, 50); } }

        /// <summary>
        /// Linen.
        /// </summary>
        public static PdfRgbColor Linen { get { return new PdfRgbColor(250, 240, 230); } }

        /// <summary>
        /// Magenta.
        /// </summary>
        public static PdfRgbColor Magenta { get { return new PdfRgbColor(255, 0, 255); } }

        /// <summary>
        /// Maroon.
        /// </summary>
        public static PdfRgbColor Maroon { get { return new PdfRgbColor(128, 0, 0); } }

        /// <summary>
        /// Medium aquamarine.
        /// </summary>
        public static PdfRgbColor MediumAquamarine { get { return new PdfRgbColor(102, 205, 170); } }

        /// <summary>
        /// Medium blue.
        /// </summary>
        public static PdfRgbColor MediumBlue { get { return new PdfRgbColor(0, 0, 205); } }

        /// <summary>
        /// Medium orchid.
        /// </summary>
        public static PdfRgbColor MediumOrchid { get { return new PdfRgbColor(186, 85, 211); } }

        /// <summary>
        /// Medium purple.
        /// </summary>
        public static PdfRgbColor MediumPurple { get { return new PdfRgbColor(147, 112, 219); } }

        /// <summary>
        /// Medium sea green.
        /// </summary>
        public static PdfRgbColor MediumSeaGreen { get { return new PdfRgbColor(60, 179, 113); } }

        /// <summary>
        /// Medium slate blue.
        /// </summary>
        public static PdfRgbColor MediumSlateBlue { get { return new PdfRgbColor(123, 104, 238); } }

        /// <summary>
        /// Medium spring green.
        /// </summary>
        public static PdfRgbColor MediumSpringGreen { get { return new PdfRgbColor(0, 250, 154); } }

        /// <summary>
        /// Medium turquoise.
        /// </summary>
        public static PdfRgbColor MediumTurquoise { get { return new PdfRgbColor(72, 209, 204); } }

        /// <summary>
        /// Medium violet red.
        /// </summary>
        public static PdfRgbColor MediumVioletRed { get { return new PdfRgbColor(199, 21, 133); } }

        /// <summary>
        /// Midnight blue.
        /// </summary>
        public static PdfRgbColor MidnightBlue { get { return new PdfRgbColor(25, 25, 112); } }

        /// <summary>
        /// Mint cream.
        /// </summary>
        public static PdfRgbColor MintCream { get { return new PdfRgbColor(245, 255, 250); } }

        /// <summary>
        /// Misty rose.
        /// </summary>
        public static PdfRgbColor MistyRose { get { return new PdfRgbColor(255, 228, 225); } }

        /// <summary>
        /// Moccasin.
        /// </summary>
        public static PdfRgbColor Moccasin { get { return new PdfRgbColor(255, 228, 181); } }

        /// <summary>
        /// Navajo white.
        /// </summary>
        public static PdfRgbColor NavajoWhite { get { return new PdfRgbColor(255, 222, 173); } }

        /// <summary>
        /// Navy.
        /// </summary>
        public static PdfRgbColor Navy { get { return new PdfRgbColor(0, 0, 128); } }

        /// <summary>
        /// Old lace.
        /// </summary>
        public static PdfRgbColor OldLace { get { return new PdfRgbColor(253, 245, 230); } }

        /// <summary>
        /// Olive.
        /// </summary>
        public static PdfRgbColor Olive { get { return new PdfRgbColor(128, 128, 0); } }

        /// <summary>
        /// Olive drab.
        /// </summary>
        public static PdfRgbColor OliveDrab { get { return new PdfRgbColor(107, 142, 35); } }

        /// <summary>
        /// Orange.
        /// </summary>
        public static PdfRgbColor Orange { get { return new PdfRgbColor(255, 165, 0); } }

        /// <summary>
        /// Orange red.
        /// </summary>
        public static PdfRgbColor OrangeRed { get { return new PdfRgbColor(255, 69, 0); } }

        /// <summary>
        /// Orchid.
        /// </summary>
        public static PdfRgbColor Orchid { get { return new PdfRgbColor(218, 112, 214); } }

        /// <summary>
        /// Pale goldenrod.
        /// </summary>
        public static PdfRgbColor PaleGoldenrod { get { return new PdfRgbColor(238, 232, 170); } }

        /// <summary>
        /// Pale green.
        /// </summary>
        public static PdfRgbColor PaleGreen { get { return new PdfRgbColor(152, 251, 152); } }

        /// <summary>
        /// Pale turquoise.
        /// </summary>
        public static PdfRgbColor PaleTurquoise { get { return new PdfRgbColor(175, 238, 238); } }

        /// <summary>
        /// Pale violet red.
        /// </summary>
        public static PdfRgbColor PaleVioletRed { get { return new PdfRgbColor(219, 112, 147); } }

        /// <summary>
        /// Papaya whip.
        /// </summary>
        public static PdfRgbColor PapayaWhip { get { return new PdfRgbColor(255, 239, 213); } }

        /// <summary>
        /// Peachpuff.
        /// </summary>
        public static PdfRgbColor PeachPuff { get { return new PdfRgbColor(255, 218, 185); } }

        /// <summary>
        /// Peru.
        /// </summary>
        public static PdfRgbColor Peru { get { return new PdfRgbColor(205, 133, 63); } }

        /// <summary>
        /// Pink.
        /// </summary>
        public static PdfRgbColor Pink { get { return new PdfRgbColor(255, 192, 203); } }

        /// <summary>
        /// Plum.
        /// </summary>
        public static PdfRgbColor Plum { get { return new PdfRgbColor(221, 160, 221); } }

        /// <summary>
        /// Powder blue.
        /// </summary>
        public static PdfRgbColor PowderBlue { get { return new PdfRgbColor(176, 224, 230); } }

        /// <summary>
        /// Purple.
        /// </summary>
        public static PdfRgbColor Purple { get { return new PdfRgbColor(128, 0, 128); } }

        /// <summary>
        /// Red.
        /// </summary>
        public static PdfRgbColor Red { get { return new PdfRgbColor(255, 0, 0); } }

        /// <summary>
        /// Rosy brown.
        /// </summary>
        public static PdfRgbColor RosyBrown { get { return new PdfRgbColor(188, 143, 143); } }

        /// <summary>
        /// Royal blue.
        /// </summary>
        public static PdfRgbColor RoyalBlue { get { return new PdfRgbColor(65, 105, 225); } }

        /// <summary>
        /// Saddle brown.
        /// </summary>
        public static PdfRgbColor SaddleBrown { get { return new PdfRgbColor(139, 69, 19); } }

        /// <summary>
        /// Salmon.
        /// </summary>
        public static PdfRgbColor Salmon { get { return new PdfRgbColor(250, 128, 114); } }

        /// <summary>
        /// Sandy brown.
        /// </summary>
        public static PdfRgbColor SandyBrown { get { return new PdfRgbColor(244, 164, 96); } }

        /// <summary>
        /// Sea green.
        /// </summary>
        public static PdfRgbColor SeaGreen { get { return new PdfRgbColor(46, 139, 87); } }

        /// <summary>
        /// Seashell.
        /// </summary>
        public static PdfRgbColor SeaShell { get { return new PdfRgbColor(255, 245, 238); } }

        /// <summary>
        /// Sienna.
        /// </summary>
        public static PdfRgbColor Sienna { get { return new PdfRgbColor(160, 82, 45); } }

        /// <summary>
        /// Silver.
        /// </summary>
        public static PdfRgbColor Silver { get { return new PdfRgbColor(192, 192, 192); } }

        /// <summary>
        /// Sky blue.
        /// </summary>
        public static PdfRgbColor SkyBlue { get { return new PdfRgbColor(135, 206, 235); } }

        /// <summary>
        /// Slate blue.
        /// </summary>
        public static PdfRgbColor SlateBlue { get { return new PdfRgbColor(106, 90, 205); } }

        /// <summary>
        /// Slate gray.
        /// </summary>
        public static PdfRgbColor SlateGray { get { return new PdfRgbColor(112, 128, 144); } }

        /// <summary>
        /// Snow.
        /// </summary>
        public static PdfRgbColor Snow { get { return new PdfRgbColor(255, 250, 250); } }

        /// <summary>
        /// Spring green.
        /// </summary>
        public static PdfRgbColor SpringGreen { get { return new PdfRgbColor(0, 255, 127); } }

        /// <summary>
        /// Steel blue.
        /// </summary>
        public static PdfRgbColor SteelBlue { get { return new PdfRgbColor(70, 130, 180); } }

        /// <summary>
        /// Tan.
        /// </summary>
        public static PdfRgbColor Tan { get { return new PdfRgbColor(210, 180, 140); } }

        /// <summary>
        /// Teal.
        /// </summary>
        public static PdfRgbColor Teal { get { return new PdfRgbColor(0, 128, 128); } }

        /// <summary>
        /// Thistle.
        /// </summary>
        public static PdfRgbColor Thistle { get { return new PdfRgbColor(216, 191, 216); } }

        /// <summary>
        /// Tomato.
        /// </summary>
        public static PdfRgbColor Tomato { get { return new PdfRgbColor(255, 99, 71); } }

        /// <summary>
        /// Turquoise.
        /// </summary>
        public static PdfRgbColor Turquoise { get { return new PdfRgbColor(64, 224, 208); } }

        /// <summary>
        /// Violet.
        /// </summary>
        public static PdfRgbColor Violet { get { return new PdfRgbColor(238, 130, 238); } }

        /// <summary>
        /// Wheat.
        /// </summary>
        public static PdfRgbColor Wheat { get { return new PdfRgbColor(245, 222, 179); } }

        /// <summary>
        /// White.
        /// </summary>
        public static PdfRgbColor White { get { return new PdfRgbColor(255, 255, 255); } }

        /// <summary>
        /// White smoke.
        /// </summary>
        public static PdfRgbColor WhiteSmoke { get { return new PdfRgbColor(245, 245, 245); } }

        /// <summary>
        /// Yellow.
        /// </summary>
        public static PdfRgbColor Yellow { get { return new PdfRgbColor(255, 255, 0); } }

        /// <summary>
        /// Yellow green.
        /// </summary>
        public static PdfRgbColor YellowGreen { get { return new PdfRgbColor(154, 205, 50); } }
    }
}
