/*
 * Wraps the COS dictionary that owns a content stream and manages the named resources that
 * stream's operators refer to. Each Add method for XObjects, color spaces, fonts, patterns and
 * shadings finds the Resources dictionary through GetResources, creating one on the container if
 * none is found, then gets or creates the category sub-dictionary. It reuses the key of an entry
 * already holding the same object, or else stores the object under the first free numbered key.
 * Graphic states always get a new key. The Get methods resolve names through FindResource, which
 * climbs the Parent chain, and the virtual members give empty defaults that subclasses can
 * override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "UnusedVariable")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "UnusedParameter.Global")]
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "FunctionComplexityOverflow")]
    public class PdfContentStreamContainer
    {
        /// <summary>
        /// Together with graphicsStateCounter this forms ExtGState keys such as "/GS" + prefix +
        /// "0", then "/GS" + prefix + "1".
        /// </summary>
        private string graphicsStatePrefix;
        /// <summary>
        /// Starts at 0 and goes up by one after every AddGraphicsStateResource call. It is never
        /// reset and never checked against keys already in ExtGState.
        /// </summary>
        private int graphicsStateCounter;
        /// <summary>
        /// Every Add and Get call reads or writes through this dictionary. Replacing it with the
        /// setter moves later calls to the new dictionary, while the graphic-state prefix and
        /// counter keep their current values.
        /// </summary>
        protected PdfCosDictionaryContainer contentStreamContainer;
        /// <summary>
        /// Only stored and returned in this class; nothing here reads it.
        /// </summary>
        private PdfContentStreamContainer linkedContainer;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfContentStreamContainer(PdfCosDictionaryContainer contentStreamContainer)
        {
            this.contentStreamContainer = contentStreamContainer;

            // Prefix for the graphic-state keys made by AddGraphicsStateResource. It is fixed for the life of
            // this container, and only the counter after it changes.
            graphicsStatePrefix = PdfSyntaxHelper.RandomPrefix(5);

            graphicsStateCounter = 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionaryContainer ContentStreamContainer
        {
            get
            {
                return contentStreamContainer;
            }
            set
            {
                contentStreamContainer = value;
            }
        }

        internal PdfContentStreamContainer LinkedContainer
        {
            get
            {
                return linkedContainer;
            }
            set
            {
                linkedContainer = value;
            }
        }

        /// <summary>
        /// A StructParent entry wins, with StructParents as the fallback. The result is -1 when
        /// neither is present, or when StructParent itself holds -1. For example, a dictionary with
        /// only StructParents 3 yields 3.
        /// </summary>
        internal int StructureParent
        {
            get
            {
                int structureParent = -1;

                structureParent = contentStreamContainer.GetInt(PdfNames.StructParent, -1);
                if (structureParent == -1)
                {
                    structureParent = contentStreamContainer.GetInt(PdfNames.StructParents, -1);
                }

                return structureParent;
            }
        }

        /// <summary>
        /// Hook with an empty body in the base class.
        /// </summary>
        internal virtual void EndGraphics()
        {

        }

        /// <summary>
        /// Hook with an empty body in the base class.
        /// </summary>
        internal virtual void BeginGraphics()
        {

        }

        /// <summary>
        /// Returns the key under which the XObject is stored, always starting with "/XO" followed
        /// by a number. The same object registered twice gets the same key.
        /// </summary>
        internal string AddXObjectResource([NotNull] PdfCosDictionary xObject)
        {
            PdfCosDictionary resources = GetResources();

            // GetResources may return an inherited Resources dictionary from an ancestor, and new
            // entries then go into that shared dictionary. A new one is created on this container
            // only when no Resources dictionary exists anywhere up the chain.
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary xObjectDict = resources[PdfNames.XObject] as PdfCosDictionary;

            if (xObjectDict == null)
            {
                xObjectDict = new PdfCosDictionary();
                resources[PdfNames.XObject] = xObjectDict;
            }

            // The empty string means no entry held this object, and it is tested by length below.
            string xObjectId = "";

            // Compares each stored value with the XObject using ==, so an existing entry is reused
            // instead of adding a second key for the same object.
            foreach (KeyValuePair<PdfCosName, PdfCosObject> currentPair in xObjectDict.Entries)
            {
                if (currentPair.Value == xObject)
                {
                    xObjectId = currentPair.Key.Value;
                    break;
                }
            }

            if (xObjectId.Length < 1)
            {
                int xObjectCounter = 0;

                xObjectId = String.Format("/XO{0}", xObjectCounter);

                // Probing restarts at 0 on every call, so gaps are filled first. With /XO0 and
                // /XO2 taken, the new key is /XO1; with /XO0 and /XO1 taken, it is /XO2.
                while (xObjectDict[xObjectId] != null)
                {
                    xObjectCounter++;
                    xObjectId = String.Format("/XO{0}", xObjectCounter);
                }

                xObjectDict[xObjectId] = xObject;
            }

            return xObjectId;
        }

        /// <summary>
        /// Returns a key under /ColorSpace, or the space's own Name for the device spaces checked
        /// below.
        /// </summary>
        internal string AddColorSpaceResource([NotNull] PdfColorSpace colorSpace)
        {
            // RGB, CMYK and gray are used by name directly, so they add no resource entry and no
            // Resources dictionary is created for them.
            if (colorSpace.Type == PdfColorSpaceType.Rgb || colorSpace.Type == PdfColorSpaceType.Cmyk || colorSpace.Type == PdfColorSpaceType.Gray)
            {
                return colorSpace.Name;
            }

            PdfCosDictionary resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary colorSpaceDict = resources[PdfNames.ColorSpace] as PdfCosDictionary;

            if (colorSpaceDict == null)
            {
                colorSpaceDict = new PdfCosDictionary();
                resources[PdfNames.ColorSpace] = colorSpaceDict;
            }

            string colorSpaceId = "";

            foreach (KeyValuePair<PdfCosName, PdfCosObject> currentPair in colorSpaceDict.Entries)
            {
                // Matches on the COS form of the color space rather than on the wrapper object.
                if (currentPair.Value == colorSpace.CosColorSpace)
                {
                    colorSpaceId = currentPair.Key.Value;
                    break;
                }
            }

            if (colorSpaceId.Length < 1)
            {
                int colorSpaceCounter = 0;

                colorSpaceId = String.Format("/CS{0}", colorSpaceCounter);

                // Same probe as for XObjects, giving keys /CS0, /CS1 and so on.
                while (colorSpaceDict[colorSpaceId] != null)
                {
                    colorSpaceCounter++;
                    colorSpaceId = String.Format("/CS{0}", colorSpaceCounter);
                }

                colorSpaceDict[colorSpaceId] = colorSpace.CosColorSpace;
            }

            return colorSpaceId;
        }

        /// <summary>
        /// Registers the font's dictionary under /Font, reusing an existing key or taking the first
        /// free /F number.
        /// </summary>
        internal string AddFontResource([NotNull] PdfFont font)
        {
            PdfCosDictionary resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary fontDict = resources[PdfNames.Font] as PdfCosDictionary;

            if (fontDict == null)
            {
                fontDict = new PdfCosDictionary();
                resources[PdfNames.Font] = fontDict;
            }

            string fontId = "";

            foreach (var currentPair in fontDict.Entries)
            {
                if (currentPair.Value == font.FontDictionary)
                {
                    fontId = currentPair.Key.Value;
                    break;
                }
            }

            if (fontId.Length < 1)
            {
                int fontCounter = 0;

                fontId = String.Format("/F{0}", fontCounter);

                // With /F0 taken by another font, the new key is /F1.
                while (fontDict[fontId] != null)
                {
                    fontCounter++;
                    fontId = String.Format("/F{0}", fontCounter);
                }

                fontDict[fontId] = font.FontDictionary;
            }

            return fontId;
        }

        /// <summary>
        /// Unlike the other Add methods, this one does no reuse check. Adding the same state twice
        /// gives two keys that point to one dictionary.
        /// </summary>
        internal string AddGraphicsStateResource([NotNull] PdfExtendedGraphicState graphicState)
        {
            PdfCosDictionary resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary extGStateDict = resources[PdfNames.ExtGState] as PdfCosDictionary;

            if (extGStateDict == null)
            {
                extGStateDict = new PdfCosDictionary();
                resources[PdfNames.ExtGState] = extGStateDict;
            }

            // With counter 2, the key is "/GS", then the prefix, then "2". A key built this way
            // that already exists in ExtGState is overwritten.
            string extGStateId = "/GS" + graphicsStatePrefix + graphicsStateCounter;

            extGStateDict[extGStateId] = graphicState.CosDictionary;

            graphicsStateCounter++;

            return extGStateId;
        }

        /// <summary>
        /// Stores the pattern's PatternContent object under /Pattern with keys /PAT0, /PAT1 and so
        /// on, reusing the key of an existing matching entry.
        /// </summary>
        internal string AddPatternResource([NotNull] PdfPattern pattern)
        {
            PdfCosDictionary resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary patternsDict = resources[PdfNames.Pattern] as PdfCosDictionary;

            if (patternsDict == null)
            {
                patternsDict = new PdfCosDictionary();
                resources[PdfNames.Pattern] = patternsDict;
            }

            string patternId = "";

            foreach (var currentPair in patternsDict.Entries)
            {
                if (currentPair.Value == pattern.PatternContent)
                {
                    patternId = currentPair.Key.Value;
                    break;
                }
            }

            if (patternId.Length < 1)
            {
                int patternCounter = 0;

                patternId = String.Format("/PAT{0}", patternCounter);

                while (patternsDict[patternId] != null)
                {
                    patternCounter++;
                    patternId = String.Format("/PAT{0}", patternCounter);
                }

                patternsDict[patternId] = pattern.PatternContent;
            }

            return patternId;
        }

        /// <summary>
        /// Stores the shading's dictionary under /Shading with keys /SH0, /SH1 and so on, reusing
        /// the key of an existing matching entry.
        /// </summary>
        internal string AddShadingResource([NotNull] PdfShading shading)
        {
            PdfCosDictionary resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary shadingsDict = resources[PdfNames.Shading] as PdfCosDictionary;

            if (shadingsDict == null)
            {
                shadingsDict = new PdfCosDictionary();
                resources[PdfNames.Shading] = shadingsDict;
            }

            string shadingId = "";

            foreach (var currentPair in shadingsDict.Entries)
            {
                if (currentPair.Value == shading.CosDictionary)
                {
                    shadingId = currentPair.Key.Value;
                    break;
                }
            }

            if (shadingId.Length < 1)
            {
                int shadingsCounter = 0;

                shadingId = String.Format("/SH{0}", shadingsCounter);

                while (shadingsDict[shadingId] != null)
                {
                    shadingsCounter++;
                    shadingId = String.Format("/SH{0}", shadingsCounter);
                }

                shadingsDict[shadingId] = shading.CosDictionary;
            }

            return shadingId;
        }

        /// <summary>
        /// The base class knows no optional content groups and returns null for any name.
        /// </summary>
        internal virtual PdfOptionalContentGroup GetOptionalContentGroup([NotNull] string name)
        {
            return null;
        }

        /// <summary>
        /// Example: a page with no Resources entry whose parent node has one returns the parent's
        /// dictionary, so writes to it affect every page that inherits it.
        /// </summary>
        internal PdfCosDictionary GetResources()
        {
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            PdfCosDictionary parent = contentStreamContainer;

            // Climbs the Parent chain until some node has a Resources dictionary. It returns null
            // only when no ancestor has one. A node that names itself as its parent ends the
            // climb; a longer cycle in the chain is not detected here.
            while (resources == null)
            {
                PdfCosDictionary next = parent[PdfNames.Parent] as PdfCosDictionary;

                if (next == null || next == parent)
                {
                    break;
                }

                parent = next;
                resources = parent[PdfNames.Resources] as PdfCosDictionary;
            }

            return resources;
        }

        /// <summary>
        /// Returns null when the name is not found. The search stops at the first level whose
        /// Resources holds a dictionary for resourceType, even if the name is missing there. For
        /// example, if a page's /Font dictionary lacks F1 and its parent's holds it, the result is
        /// null.
        /// </summary>
        internal static PdfCosObject FindResource([NotNull] PdfCosDictionary container, [NotNull] PdfCosName resourceType, [NotNull] PdfCosName resourceName)
        {
            PdfCosObject resource = null;
            PdfCosDictionary resources = null;
            PdfCosDictionary resourcesParent = container[PdfNames.Resources] as PdfCosDictionary;
            PdfCosDictionary elemParent = container;

            while (resource == null)
            {
                if (resourcesParent != null)
                {
                    // A level whose Resources lacks this category sets resources to null, which
                    // lets the loop climb to the parent.
                    resources = resourcesParent[resourceType] as PdfCosDictionary;
                    if (resources != null)
                    {
                        resource = resources[resourceName];
                    }
                }
                if (resource == null)
                {
                    // Found the category dictionary but not the name, so ancestors are not
                    // searched.
                    if (resources != null)
                    {
                        break;
                    }
                    else
                    {
                        PdfCosDictionary parent = elemParent[PdfNames.Parent] as PdfCosDictionary;

                        // Same stop conditions as GetResources: no parent, or a node naming itself
                        // as its parent.
                        if (parent == null || parent == elemParent)
                        {
                            break;
                        }
                        else
                        {
                            elemParent = parent;
                            resourcesParent = elemParent[PdfNames.Resources] as PdfCosDictionary;
                        }
                    }
                }
            }

            return resource;
        }

        /// <summary>
        /// The as cast turns any entry that is not a dictionary into null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary GetGraphicsStateResource([NotNull] PdfCosName gsID)
        {
            return FindResource(contentStreamContainer, PdfNames.ExtGState, gsID) as PdfCosDictionary;
        }

        /// <summary>
        /// Returned uncast, because XObjects are streams in PDF.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosObject GetXObjectResource([NotNull] PdfCosName xObjectID)
        {
            return FindResource(contentStreamContainer, PdfNames.XObject, xObjectID);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary GetFontResource([NotNull] PdfCosName fontID)
        {
            return FindResource(contentStreamContainer, PdfNames.Font, fontID) as PdfCosDictionary;
        }

        /// <summary>
        /// Returned uncast, so array or name color-space values reach the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosObject GetColorSpaceResource([NotNull] PdfCosName colorSpaceID)
        {
            return FindResource(contentStreamContainer, PdfNames.ColorSpace, colorSpaceID);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary GetPatternResource([NotNull] PdfCosName patternID)
        {
            return FindResource(contentStreamContainer, PdfNames.Pattern, patternID) as PdfCosDictionary;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary GetShadingResource([NotNull] PdfCosName shadingID)
        {
            return FindResource(contentStreamContainer, PdfNames.Shading, shadingID) as PdfCosDictionary;
        }

        /// <summary>
        /// Both checks throw before anything is written. A negative identifier is rejected before
        /// the null check.
        /// </summary>
        public void MapMarkedContentIdentifierToStructureElement(int markedContentIdentifier, [NotNull] PdfStructureElement structureElement)
        {
            if (markedContentIdentifier < 0)
            {
                throw new ArgumentOutOfRangeException("markedContentIdentifier cannot be negative.");
            }

            if (structureElement == null)
            {
                throw new ArgumentNullException("structureElement");
            }

            // The pending array is stored on the container under a private key and created on
            // first use.
            PdfCosArray parentTree = contentStreamContainer[PrivateNames.PendingStructParents] as PdfCosArray;

            if (parentTree == null)
            {
                parentTree = new PdfCosArray();
                contentStreamContainer[PrivateNames.PendingStructParents] = parentTree;
            }

            // Entries are kept as flat pairs: identifier, then structure element dictionary.
            // Mapping identifier 0 and then 1 yields [0, elem, 1, elem]. Duplicates are not
            // checked, so repeating an identifier adds another pair.
            parentTree.Add(new PdfCosNumber(markedContentIdentifier));
            parentTree.Add(structureElement.CosDictionary);
        }

        /// <summary>
        /// Base implementation returns null for any arguments.
        /// </summary>
        internal virtual double[] FindPage(double value1, double value2, double value3, double value4)
        {
            return null;
        }
    }
}
