/*
 * Models an OCProperties dictionary: the list of all groups from OCGs, the default configuration D
 * with its ON, OFF and Locked arrays, and a display tree built from D's Order array. The public
 * constructor builds this structure from scratch. The loading constructor fills in any missing
 * array, so later edits through the group lists are written into the source dictionary. It then
 * sets each group's DefaultState and Locked from its membership in those arrays.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents optional content properties in a pdf page.
	/// </summary>
	public class PdfOptionalContentProperties
	{
		private PdfCosDictionary mCosOCProperties;
		private PdfOptionalContentGroupList mAllOCGroups;
		private PdfOptionalContentGroupList mDefaultVisibleOCGroups;
		private PdfOptionalContentGroupList mDefaultHiddenOCGroups;
		private PdfOptionalContentGroupList mDefaultExplicitConfigOCGroups;
		private PdfOptionalContentDisplayTree mDisplayTree;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentProperties class
		/// </summary>
		public PdfOptionalContentProperties()
		{
			mCosOCProperties = new PdfCosDictionaryContainer();
			mAllOCGroups = new PdfOptionalContentGroupList();
			// The list's own array object is stored, so groups added through mAllOCGroups appear
			// in OCGs.
			mCosOCProperties[PdfNames.OCGs] = mAllOCGroups.CosOCGArray;

			PdfCosDictionary cosDefaultConfig = new PdfCosDictionary();
			cosDefaultConfig[PdfNames.Name] = new PdfCosString("MIVOZA.PDF:OptionalContent");
			mDefaultVisibleOCGroups = new PdfOptionalContentGroupList();
			cosDefaultConfig[PdfNames.ON] = mDefaultVisibleOCGroups.CosOCGArray;
			mDefaultHiddenOCGroups = new PdfOptionalContentGroupList();
			cosDefaultConfig[PdfNames.OFF] = mDefaultHiddenOCGroups.CosOCGArray;
			mDefaultExplicitConfigOCGroups = new PdfOptionalContentGroupList();
			cosDefaultConfig[PdfNames.Locked] = mDefaultExplicitConfigOCGroups.CosOCGArray;
			mCosOCProperties[PdfNames.D] = cosDefaultConfig;

			mDisplayTree = new PdfOptionalContentDisplayTree();
		}

		internal PdfOptionalContentProperties(PdfCosDictionary cosOCPropertiesDictionary)
		{
			mCosOCProperties = cosOCPropertiesDictionary;
			// The list reads OCGs, or creates it and stores it back into the dictionary if
			// missing.
			mAllOCGroups = new PdfOptionalContentGroupList(cosOCPropertiesDictionary);

			PdfCosDictionary cosDefaultConfig = cosOCPropertiesDictionary[PdfNames.D] as PdfCosDictionary;
			if (cosDefaultConfig == null)
			{
				cosDefaultConfig = new PdfCosDictionary();
				cosOCPropertiesDictionary[PdfNames.D] = cosDefaultConfig;
			}

			// If D has no ON array, every group is treated as visible by default. For example,
			// three groups in OCGs and no ON entry put all three into mDefaultVisibleOCGroups.
			bool forceVisible = false;
			PdfCosArray cosVisibleOCGArray = cosDefaultConfig[PdfNames.ON] as PdfCosArray;
			if (cosVisibleOCGArray == null)
			{
				cosVisibleOCGArray = new PdfCosArray();
				cosDefaultConfig[PdfNames.ON] = cosVisibleOCGArray;
				forceVisible = true;
			}
			mDefaultVisibleOCGroups = new PdfOptionalContentGroupList();
			// The list starts empty while the array already holds entries. Later Add calls skip
			// the array insert for any dictionary already present there.
			mDefaultVisibleOCGroups.CosOCGArray = cosVisibleOCGArray;

			PdfCosArray cosHiddenOCGArray = cosDefaultConfig[PdfNames.OFF] as PdfCosArray;
			if (cosHiddenOCGArray == null)
			{
				cosHiddenOCGArray = new PdfCosArray();
				cosDefaultConfig[PdfNames.OFF] = cosHiddenOCGArray;
			}
			mDefaultHiddenOCGroups = new PdfOptionalContentGroupList();
			mDefaultHiddenOCGroups.CosOCGArray = cosHiddenOCGArray;

			PdfCosArray cosExplicitOCGArray = cosDefaultConfig[PdfNames.Locked] as PdfCosArray;
			if (cosExplicitOCGArray == null)
			{
				cosExplicitOCGArray = new PdfCosArray();
				cosDefaultConfig[PdfNames.Locked] = cosExplicitOCGArray;
			}
			mDefaultExplicitConfigOCGroups = new PdfOptionalContentGroupList();
			mDefaultExplicitConfigOCGroups.CosOCGArray = cosExplicitOCGArray;

			// The OFF check runs after the ON check, so a group listed in both ends up Off. It is
			// still added to both lists.
			for (int i = 0; i < mAllOCGroups.Count; i++)
			{
				if (cosVisibleOCGArray.IndexOf(mAllOCGroups[i].CosDictionary) != -1 || forceVisible)
				{
					mAllOCGroups[i].DefaultState = PdfOptionalContentGroupDefaultState.On;
					mDefaultVisibleOCGroups.Add(mAllOCGroups[i]);
				}

				if (cosHiddenOCGArray.IndexOf(mAllOCGroups[i].CosDictionary) != -1)
				{
					mAllOCGroups[i].DefaultState = PdfOptionalContentGroupDefaultState.Off;
					mDefaultHiddenOCGroups.Add(mAllOCGroups[i]);
				}

				if (cosExplicitOCGArray.IndexOf(mAllOCGroups[i].CosDictionary) != -1)
				{
					// Membership in the Locked array is the only thing that sets Locked to true on
					// a loaded group.
					mAllOCGroups[i].Locked = true;
					mDefaultExplicitConfigOCGroups.Add(mAllOCGroups[i]);
				}
			}

			// A missing Order array is created empty and stored, giving an empty display tree.
			PdfCosArray cosDisplayArray = cosDefaultConfig[PdfNames.Order] as PdfCosArray;
			if (cosDisplayArray == null)
			{
				cosDisplayArray = new PdfCosArray();
				cosDefaultConfig[PdfNames.Order] = cosDisplayArray;
			}

			// Order entries are resolved against the full group list, so only dictionaries present
			// in OCGs become group nodes.
			mDisplayTree = new PdfOptionalContentDisplayTree(cosDisplayArray, mAllOCGroups);
		}

		internal PdfCosDictionary CosOCProperties
		{
			get
			{
				return mCosOCProperties;
			}
			set
			{
				mCosOCProperties = value;
			}
		}

		internal PdfOptionalContentGroupList AllGroups
		{
			get
			{
				return mAllOCGroups;
			}
		}

		internal PdfOptionalContentGroupList DefaultVisibleGroups
		{
			get
			{
				return mDefaultVisibleOCGroups;
			}
		}

		internal PdfOptionalContentGroupList DefaultHiddenGroups
		{
			get
			{
				return mDefaultHiddenOCGroups;
			}
		}

		internal PdfOptionalContentGroupList DefaultLockedGroups
		{
			get
			{
				return mDefaultExplicitConfigOCGroups;
			}
		}

		/// <summary>
		/// Gets the display tree of this pdf optional content default configuration used for Optional Content Group
		/// utilization.
		/// </summary>
		public PdfOptionalContentDisplayTree DisplayTree
		{
			get
			{
				return mDisplayTree;
			}
		}
	}
}
