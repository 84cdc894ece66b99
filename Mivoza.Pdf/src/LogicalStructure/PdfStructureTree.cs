using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// Represents document structure tree.
	/// </summary>
	public class PdfStructureTree
	{
		#region Construstors

		/// <summary>
		/// Initializes new instance of <see cref="PdfStructureTree"/> class.
		/// </summary>
		public PdfStructureTree()
		{
			this.cosDictionary = new PdfCosDictionaryContainer();
			this.cosDictionary[PdfNames.Type] = PdfNames.StructTreeRoot;
			this.cosDictionary[PdfNames.ParentTreeNextKey] = new PdfCosNumber(0);
			// A new tree starts with an empty parent tree and next key 0, so keys handed out by
			// Save begin at 0.
			this.parentTree = new PdfNumberTree();
			this.cosDictionary[PdfNames.ParentTree] = this.parentTree.RootDictionary;

			this.objectMap = new Dictionary<PdfCosDictionary, PdfStructureElement>();
		}

		/// <summary>
		/// Builds the tree from a document's StructTreeRoot; each map is read only when its entry
		/// is a dictionary, otherwise the field stays null (a missing parent tree is made empty).
		/// </summary>
		internal PdfStructureTree(PdfCosDictionary cosDictionary, PdfFixedDocument document)
		{
			this.cosDictionary = cosDictionary;
			this.objectMap = new Dictionary<PdfCosDictionary, PdfStructureElement>();

			// K may be a single element dictionary or an array of them; any other type leaves the
			// root element null.
			PdfCosObject structElementCosObject = cosDictionary[PdfNames.K];
			if (structElementCosObject != null)
			{
				PdfCosDictionary structElementCosDictionary = structElementCosObject as PdfCosDictionary;
				if (structElementCosDictionary != null)
				{
					this.structureElement = new PdfStructureElement(structElementCosDictionary, document);
				}
				else
				{
					PdfCosArray structElementCosArray = structElementCosObject as PdfCosArray;

					if (structElementCosArray != null)
					{
						this.structureElement = new PdfStructureElementCollection(structElementCosArray, document);
					}
				}
			}

			PdfCosDictionary parentTreeCosDictionary = cosDictionary[PdfNames.ParentTree] as PdfCosDictionary;
			if (parentTreeCosDictionary != null)
			{
				this.parentTree = new PdfNumberTree(parentTreeCosDictionary);
			}
			else
			{
				this.parentTree = new PdfNumberTree();
				this.cosDictionary[PdfNames.ParentTree] = this.parentTree.RootDictionary;
			}

			PdfCosDictionary idTreeCosDictionary = cosDictionary[PdfNames.IDTree] as PdfCosDictionary;
			if (idTreeCosDictionary != null)
			{
				this.idTree = new PdfIdMap(idTreeCosDictionary, document);
			}

			PdfCosDictionary roleMapCosDictionary = cosDictionary[PdfNames.RoleMap] as PdfCosDictionary;
			if (roleMapCosDictionary != null)
			{
				this.roleMap = new PdfRoleMap(roleMapCosDictionary);
			}

			PdfCosDictionary classMapCosDictionary = cosDictionary[PdfNames.ClassMap] as PdfCosDictionary;
			if (classMapCosDictionary != null)
			{
				this.classMap = new PdfAttributeClassMap(classMapCosDictionary);
			}
		}

		#endregion // Construstors

		#region Methods

		/// <summary>
		/// Maps specified image used in content streams to the specified structure element.
		/// </summary>
		/// <param name="image">The image to map.</param>
		/// <param name="structureElement">The structure element to map to. </param>
		public void MapObjectReference(PdfImage image, PdfStructureElement structureElement)
		{
			this.objectMap[image.CosDictionary] = structureElement;
		}

		/// <summary>
		/// Maps the specified PDF XForm object used in content stream to the specified structure element.
		/// </summary>
		/// <param name="formXObject">The PDF XForm object to map.</param>
		/// <param name="structureElement">The structure element to map to.</param>
		public void MapObjectReference(PdfFormXObject formXObject, PdfStructureElement structureElement)
		{
			this.objectMap[formXObject.CosDictionary] = structureElement;
		}

		/// <summary>
		/// Maps specified annotation to the specified structure element.
		/// </summary>
		/// <param name="annotation">The annotation to map.</param>
		/// <param name="structureElement">The structure element to map to.</param>
		public void MapObjectReference(PdfAnnotation annotation, PdfStructureElement structureElement)
		{
			this.objectMap[annotation.CosDictionary] = structureElement;
		}

		/// <summary>
		/// Requires Document to be set, since pages are walked from it. Mapped objects take
		/// consecutive keys from ParentTreeNextKey, then pages and forms take more; the final
		/// counter is stored back so a later Save does not reuse keys. Example: next key 5 and
		/// three mapped objects give keys 5, 6, 7 and the next page starts at 8.
		/// </summary>
		internal void Save()
		{
			// Add struct parent entry.
			int structParentsCounter = this.ParentTreeNextKey;
			// Dictionary enumeration order decides which object gets which key, so keys are not
			// tied to the order MapObjectReference was called.
			foreach (var item in this.objectMap)
			{
				item.Key[PdfNames.StructParent] = new PdfCosNumber(structParentsCounter);
				this.parentTree.Add(structParentsCounter, item.Value.CosDictionary);
				structParentsCounter += 1;
			}

			for (int i = 0; i < outputDocument.Pages.Count; i++)
			{
				this.ProcessPage(outputDocument.Pages[i].CosDictionary, ref structParentsCounter);
			}

			this.ParentTreeNextKey = structParentsCounter;
		}

		private void ProcessPage(PdfCosDictionary pageDictionary, ref int structParentsCounter)
		{
			// Add struct parent entry to page.
			PdfCosArray annotsCos = pageDictionary[PrivateNames.PendingStructParents] as PdfCosArray;
			if (annotsCos != null)
			{
				// The pending entry is removed before it is processed, so a second Save does not
				// add the same items again.
				pageDictionary[PrivateNames.PendingStructParents] = null;

				int structParentsKey = -1;

				// A page that already has StructParents keeps its key and its existing parent tree
				// array is extended; otherwise a fresh key is taken from the counter.
				if (pageDictionary[PdfNames.StructParents] == null)
				{
					structParentsKey = structParentsCounter++;
					pageDictionary[PdfNames.StructParents] = new PdfCosNumber(structParentsKey);
				}
				else
				{
					structParentsKey = pageDictionary.GetInt(PdfNames.StructParents, 0);
				}

				PdfCosArray items = this.parentTree.Find(structParentsKey) as PdfCosArray;
				if (items == null)
				{
					items = new PdfCosArray();
				}

				// The pending array holds pairs of index and object, so it is read two at a time;
				// an odd length or a non-number at an even slot would fail here.
				for (int i = 0; i < annotsCos.Length; i += 2)
				{
					PdfCosNumber index = annotsCos[i] as PdfCosNumber;
					items.SetElement((int)index.Value, annotsCos[i + 1], true);
				}

				this.parentTree.Add(structParentsKey, items);
			}

			// Process XForm XObjects.
			PdfCosDictionary resources = pageDictionary[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				PdfCosDictionary xObjectDictionary = resources[PdfNames.XObject] as PdfCosDictionary;
				if (xObjectDictionary != null)
				{
					foreach (string key in xObjectDictionary.Keys)
					{
						PdfCosDictionary xObjectCosDictionary = xObjectDictionary[key] as PdfCosDictionary;
						if (xObjectCosDictionary != null)
						{
							if (xObjectCosDictionary.GetKeyValueAsString(PdfNames.Subtype, "") == PdfNames.Form.Value)
							{
								// Form XObjects are handled like pages, recursively, so nested
								// forms get their own keys. A form reachable from several pages is
								// visited once per reference.
								this.ProcessPage(xObjectCosDictionary, ref structParentsCounter);
							}
						}
					}
				}
			}
		}

		#endregion // Methods

		#region Properties

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.cosDictionary;
			}
		}

		internal PdfFixedDocument Document
		{
			get
			{
				return this.outputDocument;
			}
			set
			{
				this.outputDocument = value;
			}
		}

		/// <summary>
		/// Gets or sets root structure element.
		/// </summary>
		public IPdfStructureElement StructureElements
		{
			get
			{
				return this.structureElement;
			}
			set
			{
				this.structureElement = value;

				// Setting null removes K from the dictionary. Elements get the root dictionary as
				// their parent link so the tree can be walked upward.
				if (this.structureElement != null)
				{
					PdfStructureElement structSingleElement = value as PdfStructureElement;
					if (structSingleElement != null)
					{
						this.cosDictionary[PdfNames.K] = structSingleElement.CosDictionary;
						structSingleElement.RawParent = this.cosDictionary;
					}
					else
					{
						PdfStructureElementCollection structElements = value as PdfStructureElementCollection;
						if (structElements != null)
						{
							this.cosDictionary[PdfNames.K] = structElements.CosArray;
							structElements.ParentObject = this.cosDictionary;

							// Each top-level element of a collection is linked to the root as
							// well, not only the collection itself.
							for (int i = 0; i < structElements.Count; i++)
							{
								structElements[i].RawParent = this.cosDictionary;
							}
						}
					}
				}
				else
				{
					this.cosDictionary[PdfNames.K] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets element identifier map.
		/// </summary>
		public PdfIdMap IdentifierMap
		{
			get
			{
				return this.idTree;
			}
			set
			{
				this.idTree = value;
				// The map object and the dictionary entry are set together so the written file
				// matches what the getter returns.
				this.cosDictionary[PdfNames.IDTree] = (value == null) ? null : value.CosObject;
			}
		}

		internal PdfNumberTree ParentTree
		{
			get
			{
				return this.parentTree;
			}
		}

		internal int ParentTreeNextKey
		{
			get
			{
				// Reads the stored next key with 0 as the fallback when the entry is missing.
				return this.cosDictionary.GetInt(PdfNames.ParentTreeNextKey, 0);
			}

			set
			{
				this.cosDictionary[PdfNames.ParentTreeNextKey] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets role map.
		/// </summary>
		public PdfRoleMap RoleMap
		{
			get
			{
				return this.roleMap;
			}
			set
			{
				this.roleMap = value;
				this.cosDictionary[PdfNames.RoleMap] = (value == null) ? null : value.CosDictionary;
			}
		}

		/// <summary>
		/// Gets or sets attribute class map.
		/// </summary>
		public PdfAttributeClassMap AttributeClassMap
		{
			get
			{
				return this.classMap;
			}
			set
			{
				this.classMap = value;
				this.cosDictionary[PdfNames.ClassMap] = (value == null) ? null : value.CosDictionary;
			}
		}

		#endregion // Properties

		#region Fields

		private Dictionary<PdfCosDictionary, PdfStructureElement> objectMap;

		private PdfCosDictionary cosDictionary;

		private PdfFixedDocument outputDocument;

		private IPdfStructureElement structureElement;

		private PdfIdMap idTree;

		private PdfNumberTree parentTree;

		private PdfRoleMap roleMap;

		private PdfAttributeClassMap classMap;

		#endregion // Fields
	}
}
