/*
 * Base for every item found in content: it keeps the container that produced it, its kind, the
 * transformation matrix and graphics state in force, the marked-content identifier and the
 * optional content group. Subclasses set the kind and may override VisualBounds, which here is an
 * empty rectangle. StructureElement finds the tagged structure element that the object belongs to
 * on first use. It does this by walking up to the page and reading the document's parent tree.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	public abstract class PdfVisualObject
	{
		protected PdfContentStreamContainer _Owner;
		protected PdfVisualObjectType _Type;
		private PdfMatrix _CTM;
		private PdfVisualObjectGraphicsState _GraphicsState;
		private int _MarkedContentIdentifier;
		private PdfStructureElement _StructureElement;
		private PdfOptionalContentGroup _OptionalContentGroup;

		internal PdfVisualObject( PdfContentStreamContainer owner )
		{
			_Owner = owner;
			// -1 marks an object without a marked-content identifier. StructureElement indexes a
			// parent array only when the identifier is 0 or more.
			_MarkedContentIdentifier = -1;
		}

		public PdfVisualObjectType Type
		{
			get{ return _Type; }
		}

		public PdfMatrix CTM
		{
			get{ return _CTM; }
			internal set{ _CTM = value; }
		}

		public virtual PdfVisualRectangle VisualBounds
		{
			get{ return new PdfVisualRectangle(); }
		}

		public PdfVisualObjectGraphicsState GraphicsState
		{
			get{ return _GraphicsState; }
			internal set{ _GraphicsState = value; }
		}

		public int MarkedContentIdentifier
		{
			get{ return _MarkedContentIdentifier; }
			internal set{ _MarkedContentIdentifier = value; }
		}

		public PdfStructureElement  StructureElement
		{
			get
			{
				if(_StructureElement == null)
				{
					PdfContentStreamContainer rootContainer = _Owner;

					// Linked containers chain up to the page, and the page's document holds the
					// structure tree.
					while(rootContainer.LinkedContainer != null)
					rootContainer = rootContainer.LinkedContainer;

					PdfPage rootPage = rootContainer as PdfPage;

					PdfStructureTree structureTree = rootPage.Document.StructureTree;
					if(structureTree!= null)
					{
						// The owner's structure parent key selects an entry in the parent tree,
						// and -1 means the owner has none. The entry is either a single element
						// dictionary or an array indexed by marked-content identifier. For
						// example, key 3 maps to a five-item array, and identifier 2 picks item 2.
						// An out-of-range identifier leaves no dictionary.
						int parentStructKey = _Owner.StructureParent;
						PdfNumberTree parentTreeArrayManager = structureTree.ParentTree;
						if(parentTreeArrayManager!= null && parentStructKey!= -1)
						{
							PdfCosObject parentArrayOrElement = parentTreeArrayManager.Find(parentStructKey);
							PdfCosDictionary structElementDict =  parentArrayOrElement as PdfCosDictionary;
							PdfCosArray structElementArray =  parentArrayOrElement as PdfCosArray;
							if(structElementArray != null && _MarkedContentIdentifier >= 0 && _MarkedContentIdentifier < structElementArray.Length )
								structElementDict = structElementArray[_MarkedContentIdentifier] as PdfCosDictionary;

							if(structElementDict != null)
							{
								// Only a successful lookup is kept. When nothing is found, the
								// search runs again on the next read.
								rootPage.Document.StructureElements.TryGetValue(structElementDict, out _StructureElement);
							}
						}
					}
				}

				return _StructureElement;
			}
		}

		public PdfOptionalContentGroup OptionalContentGroup
		{
			get{ return _OptionalContentGroup; }
			internal set{ _OptionalContentGroup = value; }
		}
	}
}
