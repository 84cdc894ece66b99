/*
 * Translates between the /Subtype name of a 3D lighting dictionary and Pdf3DLightingStyle, reading
 * and writing the dictionary on every access with nothing cached. The getter and setter are tied
 * together through names. The setter writes the enum member's name with a leading slash, and the
 * getter recognises twelve such names.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D artwork lighting.
    /// </summary>
    public class Pdf3DLightingScheme
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DLightingScheme"/> class.
        /// </summary>
        public Pdf3DLightingScheme()
        {
            this.CosDictionary = new PdfCosDictionary();
            // Going through the Style setter writes /Subtype /Artwork at once, so a new scheme
            // carries an explicit subtype instead of relying on the getter's default.
            this.Style = Pdf3DLightingStyle.Artwork;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DLightingScheme"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DLightingScheme(PdfCosDictionary dictionary)
        {
            // Wraps the given dictionary as is; no /Subtype is added, so a dictionary without one
            // reads as Artwork.
            this.CosDictionary = dictionary;
        }

        /// <summary>
        /// Gets or sets the lighting resource.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; set; }

        /// <summary>
        /// Gets or sets the 3D artwork lighting style.
        /// </summary>
        public Pdf3DLightingStyle Style
        {
            get
            {
                Pdf3DLightingStyle style = Pdf3DLightingStyle.Artwork;
                // Matching is exact and case-sensitive: a missing /Subtype and any name not listed
                // below, such as /artwork, both read as Artwork.
                string lightingStyleName = this.CosDictionary.GetString("/Subtype", "/Artwork");
                if (lightingStyleName == "/Artwork")
                {
                    style = Pdf3DLightingStyle.Artwork;
                }
                else if (lightingStyleName == "/None")
                {
                    style = Pdf3DLightingStyle.None;
                }
                else if (lightingStyleName == "/White")
                {
                    style = Pdf3DLightingStyle.White;
                }
                else if (lightingStyleName == "/Day")
                {
                    style = Pdf3DLightingStyle.Day;
                }
                else if (lightingStyleName == "/Night")
                {
                    style = Pdf3DLightingStyle.Night;
                }
                else if (lightingStyleName == "/Hard")
                {
                    style = Pdf3DLightingStyle.Hard;
                }
                else if (lightingStyleName == "/Primary")
                {
                    style = Pdf3DLightingStyle.Primary;
                }
                else if (lightingStyleName == "/Blue")
                {
                    style = Pdf3DLightingStyle.Blue;
                }
                else if (lightingStyleName == "/Red")
                {
                    style = Pdf3DLightingStyle.Red;
                }
                else if (lightingStyleName == "/Cube")
                {
                    style = Pdf3DLightingStyle.Cube;
                }
                else if (lightingStyleName == "/CAD")
                {
                    style = Pdf3DLightingStyle.CAD;
                }
                else if (lightingStyleName == "/Headlamp")
                {
                    style = Pdf3DLightingStyle.Headlamp;
                }

                return style;
            }

            // The written name comes from the enum's ToString, so Pdf3DLightingStyle.CAD becomes
            // /CAD. Renaming a member gives a name the getter reads back as Artwork. So does
            // passing a value with no member, which writes a number such as /42.
            set => this.CosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value);
        }
    }
}
