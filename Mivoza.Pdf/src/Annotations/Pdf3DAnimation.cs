using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D artwork annotation animation configuration.
    /// </summary>
    public class Pdf3DAnimation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DAnimation"/> class.
        /// </summary>
        public Pdf3DAnimation()
        {
            // A new style starts with an explicit type, subtype None and a time multiplier of 1.
            this.CosDictionary = new PdfCosDictionaryContainer();
            this.CosDictionary[PdfNames.Type] = PdfNames._3DAnimationStyle;
            this.CosDictionary[PdfNames.Subtype] = PdfNames.None;
            this.CosDictionary[PdfNames.TM] = new PdfCosNumber(1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DAnimation"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DAnimation(PdfCosDictionary dictionary)
        {
            CosDictionary = dictionary;
        }

        /// <summary>
        /// Gets or sets the 3D animation configuration resource.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; set; }

        /// <summary>
        /// Gets or sets the 3D artwork animation style.
        /// </summary>
        public Pdf3DAnimationStyle Style
        {
            // Unrecognised subtype names read as None.
            get
            {
                Pdf3DAnimationStyle style = Pdf3DAnimationStyle.None;
                string animationStyle = CosDictionary.GetString("/Subtype", "/None");

                if (animationStyle == "/None")
                {
                    style = Pdf3DAnimationStyle.None;
                }
                else if (animationStyle == "/Linear")
                {
                    style = Pdf3DAnimationStyle.Linear;
                }
                else if (animationStyle == "/Oscillating")
                {
                    style = Pdf3DAnimationStyle.Oscillating;
                }

                return style;
            }

            // The enum member name is written with a leading slash, for example Linear becomes
            // /Linear. Renaming an enum member changes the stored name.
            set => CosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value);
        }

        /// <summary>
        /// Gets or sets the play count - the number of times to play the animation.
        /// </summary>
        public int PlayCount
        {
            // Reads 0 when /PC is absent. Setters store the value exactly as given, with no range
            // check.
            get => CosDictionary.GetInt("/PC", 0);

            set => CosDictionary[PdfNames.PC] = new PdfCosNumber(value);
        }

        /// <summary>
        /// Gets or sets the 3D artwork animation play back time multiplier.
        /// </summary>
        public double TimeMultiplier
        {
            get => CosDictionary.GetNumber("/TM", 1);

            // Zero and negative multipliers are replaced by 1 before storing, so the stored value
            // is always positive.
            set
            {
                if (value <= 0)
                {
                    value = 1;
                }

                CosDictionary[PdfNames.TM] = new PdfCosNumber(value);
            }
        }
    }
}
