/*
 * Models a Sound annotation, whose audio data lives in a separate stream object referenced from
 * the annotation dictionary under /Sound. Both constructors make sure that stream exists and
 * carries /Type /Sound. The field that holds it is then shared by the sampling rate, channel, bit
 * depth, encoding and payload properties, which read and write entries on that stream directly.
 * Icon and color properties edit the annotation dictionary itself, and the color setters rebuild
 * the appearance after writing. Assigning NormalAppearance replaces /AP and resizes the annotation
 * rectangle to the appearance.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using System.IO;
using System;

namespace Mivoza.Pdf.Annotations
{
    public class PdfSoundAnnotation
          : PdfMarkupAnnotation
    {
        /// <summary>
        /// Builds a new annotation with defaults: a 20 by 20 rectangle, three zero components under
        /// /C (read back by InteriorColor as RGB black), an empty sound stream, and the no-zoom,
        /// no-rotate and print flags. BuildAppearance runs only after all of these are in place.
        /// </summary>
        public PdfSoundAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Sound;
            AnnotationDictionary[PdfNames.Name] = PdfNames.Note;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray( new double[] { 0, 0, 20, 20 } );
            AnnotationDictionary[PdfNames.C] = new PdfCosArray( new double[ 3 ] );

            soundStream = new PdfCosStream();
            AnnotationDictionary[PdfNames.Sound] = soundStream;
            soundStream[PdfNames.Type] = PdfNames.Sound;

            annotationType = PdfAnnotationType.Sound;
            NoZoom = true;
            NoRotate = true;
            Print = true;

            BuildAppearance();
        }

        /// <summary>
        /// Wraps an existing dictionary. A /Sound entry that is missing or is not a stream is
        /// replaced by a new empty stream, so soundStream is never null afterwards. The appearance
        /// is not rebuilt here.
        /// </summary>
        internal PdfSoundAnnotation( PdfCosDictionary dictionary )
            : base( dictionary )
        {
            annotationType = PdfAnnotationType.Sound;

            soundStream = AnnotationDictionary[PdfNames.Sound] as PdfCosStream;
            if( soundStream == null )
            {
                soundStream = new PdfCosStream();
                AnnotationDictionary[PdfNames.Sound] = soundStream;
            }

            // /Type is overwritten even when the stream came from the dictionary, so a loaded
            // stream always ends up typed as Sound.
            soundStream[PdfNames.Type] = PdfNames.Sound;
        }

        public string IconName
        {
            get
            {
                // The stored name keeps its leading '/', which Substring(1) drops before the rest
                // is unescaped; a stored /Note is read as Note.
                return PdfSyntaxHelper.UnescapeName( AnnotationDictionary.GetString( "/Name", "/" ).Substring( 1 ) );
            }

            set
            {
                // An empty name is rejected the same way as null, because it would write a bare
                // "/" name.
                if( value == null || value == "" )
                    throw new ArgumentNullException( "Name" );

                // Assigning the current name writes nothing and skips the appearance rebuild.
                if( value == IconName )
                    return;

                // Names accepted by IsKnownName are written as given and the appearance is
                // refreshed. Other names go through PdfSyntaxHelper.EscapeName first, and the
                // appearance is not refreshed.
                if( PdfTextAnnotationName.IsKnownName( value ) )
                {
                    AnnotationDictionary[PdfNames.Name] = new PdfCosName( "/" + value );
                    BuildAppearance();
                }
                else
                {
                    AnnotationDictionary[PdfNames.Name] = new PdfCosName( "/" + PdfSyntaxHelper.EscapeName( value ) );
                }
            }
        }

        public PdfColor InteriorColor
        {
            get
            {
                PdfColor result = null;

                // The color is read from /C. Only arrays of 1, 3 or 4 numbers map to gray, RGB or
                // CMYK; any other length, or a missing entry, gives null.
                PdfCosArray colorComponents = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if( colorComponents != null )
                {
                    double[] components = colorComponents.GetDoubleArray();
                    switch( components.Length )
                    {
                    case 1:
                        result = new PdfGrayColor( components[0] );
                        break;

                    case 3:
                        // RGB components in 0..1 are scaled to bytes with rounding, for example
                        // 0.5 becomes 255 * 0.5 + 0.5 = 128.0, which gives 128.
                        result = new PdfRgbColor( (byte)( 255 * components[0] + 0.5 ),
                            (byte)( 255 * components[1] + 0.5 ), (byte)( 255 * components[2] + 0.5 ) );
                        break;

                    case 4:
                        result = new PdfCmykColor( components[0], components[1], components[2], components[3] );
                        break;
                    }
                }

                return result;
            }

            set
            {
                if( value != null )
                {
                    // Only gray, RGB and CMYK colors are accepted, matching the three array
                    // lengths the getter can decode.
                    if( value.ColorSpace.Type != PdfColorSpaceType.Gray
                     && value.ColorSpace.Type != PdfColorSpaceType.Rgb
                     && value.ColorSpace.Type != PdfColorSpaceType.Cmyk )
                    {
                        throw new ArgumentOutOfRangeException( "InteriorColor", "InteriorColor must be Gray, RGB or CMYK." );
                    }

                    double[] components = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray( components );
                }
                else
                {
                    // Null clears the color by storing null under /C; the getter then returns
                    // null.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                BuildAppearance();
            }
        }

        public PdfColor OutlineColor
        {
            get
            {
                // Unlike InteriorColor, this getter never returns null: a missing entry or an
                // array of unsupported length falls back to RGB black.
                PdfColor result = new PdfRgbColor( 0, 0, 0 );

                // The outline color is kept under the custom key /XFPDF:OC rather than a standard
                // annotation key.
                PdfCosArray colorComponents = AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;
                if( colorComponents != null )
                {
                    double[] components = colorComponents.GetDoubleArray();
                    switch( components.Length )
                    {
                    case 1:
                        result = new PdfGrayColor( components[0] );
                        break;

                    case 3:
                        result = new PdfRgbColor( (byte)( 255 * components[0] + 0.5 ),
                            (byte)( 255 * components[1] + 0.5 ), (byte)( 255 * components[2] + 0.5 ) );
                        break;

                    case 4:
                        result = new PdfCmykColor( components[0], components[1], components[2], components[3] );
                        break;
                    }
                }

                return result;
            }

            set
            {
                // Null is rejected here, while InteriorColor accepts it, because the getter always
                // supplies black when no color is stored.
                if( value == null )
                    throw new ArgumentNullException( "OutlineColor" );

                if( value.ColorSpace.Type != PdfColorSpaceType.Gray
                     && value.ColorSpace.Type != PdfColorSpaceType.Rgb
                     && value.ColorSpace.Type != PdfColorSpaceType.Cmyk )
                {
                    throw new ArgumentOutOfRangeException( "OutlineColor", "OutlineColor must be Gray, RGB or CMYK." );
                }

                double[] components = value.Components;
                AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray( components );

                BuildAppearance();
            }
        }

        public override PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return appearance;
            }

            set
            {
                // Reassigning the same instance does nothing, so /AP and /Rect are left alone.
                if( appearance != value )
                {
                    appearance = value;
                    if( appearance != null )
                    {
                        PdfCosDictionary apStream = new PdfCosDictionary();
                        // A new /AP dictionary is built each time with only the N entry, so any
                        // other appearance states stored before are dropped.
                        apStream[PdfNames.N] = appearance.ContentStreamContainer;
                        AnnotationDictionary[PdfNames.AP] = apStream;
                        // Marks the appearance as supplied by the caller rather than generated.
                        isStandardAppearance = false;

                        PdfVisualRectangle visual = this.VisualRectangle;
                        if( visual != null )
                        {
                            // The visual rectangle takes the appearance's size. /Rect is
                            // recomputed in page space only when the annotation is on a page;
                            // otherwise it keeps its old value.
                            visual.Width = appearance.Width;
                            visual.Height = appearance.Height;

                            if( page != null )
                            {
                                PdfStandardRectangle rect = PageSpaceHelper.VisualToPageRectangle( visual, page );
                                AnnotationDictionary[PdfNames.Rect] = rect.CosArray;
                            }
                        }
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }

        public double SamplingRate
        {
            get
            {
                // A missing /R reads as 0. Zero is also accepted by the setter; only negative
                // rates are refused.
                return soundStream.GetNumber( "/R", 0 );
            }

            set
            {
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( "SamplingRate", "SamplingRate cannot be less than zero." );

                soundStream[PdfNames.R] = new PdfCosNumber( value );
            }
        }

        public int SoundChannels
        {
            get
            {
                // A missing /C on the sound stream reads as 0, a value the setter itself would
                // refuse, since it requires at least one channel.
                return soundStream.GetInt( "/C", 0 );
            }

            set
            {
                if( value < 1 )
                    throw new ArgumentOutOfRangeException( "SoundChannels", "SoundChannels cannot be less than 1." );

                soundStream[PdfNames.C] = new PdfCosNumber( value );
            }
        }

        public int BitsPerSample
        {
            get
            {
                return soundStream.GetInt( "/B", 0 );
            }

            set
            {
                if( value < 1 )
                    throw new ArgumentOutOfRangeException( "BitsPerSample", "BitsPerSample cannot be less than 1." );

                soundStream[PdfNames.B] = new PdfCosNumber( value );
            }
        }

        public PdfSoundAnnotationDataEncoding SoundEncoding
        {
            get
            {
                PdfSoundAnnotationDataEncoding result = PdfSoundAnnotationDataEncoding.Raw;

                // Names are matched exactly and case-sensitively, so a missing /E or any name
                // other than these four reads as Raw.
                string encoding = soundStream.GetString( "/E", "" );
                switch( encoding )
                {
                case "/Raw":
                    result = PdfSoundAnnotationDataEncoding.Raw;
                    break;

                case "/Signed":
                    result = PdfSoundAnnotationDataEncoding.Signed;
                    break;

                case "/muLaw":
                    result = PdfSoundAnnotationDataEncoding.MuLaw;
                    break;

                case "/ALaw":
                    result = PdfSoundAnnotationDataEncoding.ALaw;
                    break;
                }

                return result;
            }

            set
            {
                // Unlisted enum values fall through to default and are written as /Raw, so /E is
                // always set after assignment.
                string encoding = "/Raw";
                switch( value )
                {
                case PdfSoundAnnotationDataEncoding.ALaw:
                    encoding = "/ALaw";
                    break;

                case PdfSoundAnnotationDataEncoding.Signed:
                    encoding = "/Signed";
                    break;

                case PdfSoundAnnotationDataEncoding.MuLaw:
                    encoding = "/muLaw";
                    break;

                case PdfSoundAnnotationDataEncoding.Raw:
                default:
                    break;
                }

                soundStream[PdfNames.E] = new PdfCosName( encoding );
            }
        }

        public byte[] SoundPayload
        {
            get
            {
                // Returns the stream's decoded bytes, so callers get the payload after the
                // FlateDecode applied by the setter is undone.
                return ( soundStream.DecodedStream as PdfBlockStream ).ToArray();
            }

            set
            {
                if( value == null )
                    throw new ArgumentNullException( "SoundPayload", "SoundPayload cannot be null." );

                MemoryStream stream = new MemoryStream( value );
                // The payload is compressed with Filter.Compress and /Filter is set to
                // FlateDecode. These two must change together, or readers will decode the data
                // wrongly.
                soundStream.InternalStream = Filter.Compress( stream );
                soundStream[PdfNames.Filter] = PdfNames.FlateDecode;

                // The source MemoryStream is disposed only after Compress has returned.
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// The sound stream shared by all audio properties, set by both constructors and never
        /// reassigned afterwards.
        /// </summary>
        private PdfCosStream soundStream;
    }
}
