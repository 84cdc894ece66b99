/*
 * Wraps an optional content group dictionary. The name and the View, Print and Export usage
 * entries are read from and written straight into that dictionary, while the default state and
 * locked flag live only in fields. A new group gets a fresh dictionary typed OCG and a unique
 * reference string. A group built from an existing dictionary starts with state None and no
 * reference string; PdfOptionalContentProperties then sets its state and lock from the
 * configuration arrays. All three usage properties follow one pattern: "/ON" and "/OFF" map to the
 * always and never values, and anything else maps to the default.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// Represents an optional content in a PDF document.
	/// </summary>
	public class PdfOptionalContentGroup
	{
		private PdfCosDictionary mCosOCGDictionary;
		private string mReferenceString;
		private PdfOptionalContentGroupDefaultState mDefaultState;
		private bool mLocked;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentGroup class
		/// </summary>
		public PdfOptionalContentGroup()
		{
			// "N" formats the GUID as 32 hex digits without dashes, so each new group gets a
			// distinct string prefixed with "/OCG_".
			mReferenceString = "/OCG_" + Guid.NewGuid().ToString("N"); // ToString("N") is no dashes format.
			mCosOCGDictionary = new PdfCosDictionaryContainer();
			mCosOCGDictionary[PdfNames.Type] = PdfNames.OCG;
			// New groups start visible by default and unlocked, matching what the public
			// constructor of PdfOptionalContentProperties expects.
			mDefaultState = PdfOptionalContentGroupDefaultState.On;
			mLocked = false;
		}

		internal PdfOptionalContentGroup(PdfCosDictionary cosOCGDictionary)
		{
			mCosOCGDictionary = cosOCGDictionary;
			// None means the state is not known until the owning properties object compares the
			// dictionary against its ON and OFF arrays. mReferenceString stays null for loaded
			// groups.
			mDefaultState = PdfOptionalContentGroupDefaultState.None;
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return mCosOCGDictionary;
			}
			set
			{
				mCosOCGDictionary = value;
			}
		}

		internal string ReferenceString
		{
			get
			{
				return mReferenceString;
			}
			set
			{
				mReferenceString = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the optional content group.
		/// </summary>
		public string Name
		{
			get
			{
				// Passes null as the fallback, so a dictionary without a Name entry yields null.
				return mCosOCGDictionary.GetString("/Name", null);
			}
			set
			{
				// An empty string is rejected too, with the same ArgumentNullException.
				if (String.IsNullOrEmpty(value))
					throw new ArgumentNullException("Name");

				mCosOCGDictionary[PdfNames.Name] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets the optional content group default state. Visible or Hidden.
		/// </summary>
		public PdfOptionalContentGroupDefaultState DefaultState
		{
			get
			{
				return mDefaultState;
			}
			set
			{
				mDefaultState = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the optional content group
		/// is locked permanently to the default state.
		/// </summary>
		public bool Locked
		{
			get
			{
				return mLocked;
			}
			set
			{
				mLocked = value;
			}
		}

		/// <summary>
		/// Gets or sets the optional content group visibility state.
		/// </summary>
		public PdfOptionalContentGroupVisibilityState VisibilityState
		{
			get
			{
				// The result stays VisibleWhenOn when Usage, View or ViewState is missing, or when
				// ViewState holds any value other than ON or OFF.
				PdfOptionalContentGroupVisibilityState result = PdfOptionalContentGroupVisibilityState.VisibleWhenOn;

				PdfCosDictionary cosUsageDictionary = mCosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
				if (cosUsageDictionary != null)
				{
					PdfCosDictionary cosView = cosUsageDictionary[PdfNames.View] as PdfCosDictionary;
					if (cosView != null)
					{
						string viewState = cosView.GetString("/ViewState", String.Empty);
						if (viewState == "/ON")
						{
							result = PdfOptionalContentGroupVisibilityState.AlwaysVisible;
						}
						else if (viewState == "/OFF")
						{
							result = PdfOptionalContentGroupVisibilityState.NeverVisible;
						}
					}
				}

				return result;
			}
			set
			{
				// Compares against the current getter result, so assigning the state the group
				// already reports writes nothing.
				if (value != VisibilityState)
				{
					PdfCosDictionary cosUsageDictionary = mCosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
					if (cosUsageDictionary == null)
					{
						// Usage is created only for AlwaysVisible or NeverVisible. If Usage is
						// missing, the getter reported VisibleWhenOn, so any value that passes the
						// check above is one of those two, and the dictionary is non-null below.
						if (value == PdfOptionalContentGroupVisibilityState.AlwaysVisible || value == PdfOptionalContentGroupVisibilityState.NeverVisible)
						{
							cosUsageDictionary = new PdfCosDictionary();
							mCosOCGDictionary[PdfNames.Usage] = cosUsageDictionary;
						}
					}

					if (value == PdfOptionalContentGroupVisibilityState.VisibleWhenOn)
					{
						// Assigning null to View makes the getter fall back to VisibleWhenOn. The
						// Usage dictionary itself is left in place.
						cosUsageDictionary[PdfNames.View] = null;
					}
					else
					{
						PdfCosDictionary cosView = cosUsageDictionary[PdfNames.View] as PdfCosDictionary;
						if (cosView == null)
						{
							cosView = new PdfCosDictionary();
							cosUsageDictionary[PdfNames.View] = cosView;
						}

						// An existing View dictionary is reused, so only its ViewState entry
						// changes: ON for AlwaysVisible, OFF for NeverVisible.
						cosView[PdfNames.ViewState] = value == PdfOptionalContentGroupVisibilityState.AlwaysVisible ? PdfNames.ON : PdfNames.OFF;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the optional content group print state.
		/// </summary>
		public PdfOptionalContentGroupPrintState PrintState
		{
			get
			{
				// Same reading rule as visibility: a missing Usage, Print or PrintState entry, or
				// an unknown value, gives PrintWhenVisible.
				PdfOptionalContentGroupPrintState result = PdfOptionalContentGroupPrintState.PrintWhenVisible;

				PdfCosDictionary cosUsageDictionary = mCosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
				if (cosUsageDictionary != null)
				{
					PdfCosDictionary cosPrint = cosUsageDictionary[PdfNames.Print] as PdfCosDictionary;
					if (cosPrint != null)
					{
						string printState = cosPrint.GetString("/PrintState", String.Empty);
						if (printState == "/ON")
						{
							result = PdfOptionalContentGroupPrintState.AlwaysPrint;
						}
						else if (printState == "/OFF")
						{
							result = PdfOptionalContentGroupPrintState.NeverPrint;
						}
					}
				}

				return result;
			}
			set
			{
				// As with visibility, the Usage dictionary is created only when moving to
				// AlwaysPrint or NeverPrint. That is the only way the value can differ while Usage
				// is absent.
				if (value != PrintState)
				{
					PdfCosDictionary cosUsageDictionary = mCosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
					if (cosUsageDictionary == null)
					{
						if (value == PdfOptionalContentGroupPrintState.AlwaysPrint || value == PdfOptionalContentGroupPrintState.NeverPrint)
						{
							cosUsageDictionary = new PdfCosDictionary();
							mCosOCGDictionary[PdfNames.Usage] = cosUsageDictionary;
						}
					}

					if (value == PdfOptionalContentGroupPrintState.PrintWhenVisible)
					{
						// PrintWhenVisible is expressed by clearing the Print entry, not by
						// writing a state.
						cosUsageDictionary[PdfNames.Print] = null;
					}
					else
					{
						PdfCosDictionary cosPrint = cosUsageDictionary[PdfNames.Print] as PdfCosDictionary;
						if (cosPrint == null)
						{
							cosPrint = new PdfCosDictionary();
							cosUsageDictionary[PdfNames.Print] = cosPrint;
						}

						cosPrint[PdfNames.PrintState] = value == PdfOptionalContentGroupPrintState.AlwaysPrint ? PdfNames.ON : PdfNames.OFF;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the optional content group export state.
		/// </summary>
		public PdfOptionalContentGroupExportState ExportState
		{
			get
			{
				// Same reading rule for export: a missing Export entry or an unknown ExportState
				// value gives ExportWhenVisible.
				PdfOptionalContentGroupExportState result = PdfOptionalContentGroupExportState.ExportWhenVisible;

				PdfCosDictionary cosUsageDictionary = mCosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
				if (cosUsageDictionary != null)
				{
					PdfCosDictionary cosExport = cosUsageDictionary[PdfNames.Export] as PdfCosDictionary;
					if (cosExport != null)
					{
						string printState = cosExport.GetString("/ExportState", String.Empty);
						if (printState == "/ON")
						{
							result = PdfOptionalContentGroupExportState.AlwaysExport;
						}
						else if (printState == "/OFF")
						{
							result = PdfOptionalContentGroupExportState.NeverExport;
						}
					}
				}

				return result;
			}
			set
			{
				// A repeated assignment of the current export state is a no-op. Otherwise Usage is
				// created only for AlwaysExport or NeverExport.
				if (value != ExportState)
				{
					PdfCosDictionary cosUsageDictionary = mCosOCGDictionary[PdfNames.Usage] as PdfCosDictionary;
					if (cosUsageDictionary == null)
					{
						if (value == PdfOptionalContentGroupExportState.AlwaysExport || value == PdfOptionalContentGroupExportState.NeverExport)
						{
							cosUsageDictionary = new PdfCosDictionary();
							mCosOCGDictionary[PdfNames.Usage] = cosUsageDictionary;
						}
					}

					if (value == PdfOptionalContentGroupExportState.ExportWhenVisible)
					{
						cosUsageDictionary[PdfNames.Export] = null;
					}
					else
					{
						PdfCosDictionary cosExport = cosUsageDictionary[PdfNames.Export] as PdfCosDictionary;
						if (cosExport == null)
						{
							cosExport = new PdfCosDictionary();
							cosUsageDictionary[PdfNames.Export] = cosExport;
						}

						// An existing Export dictionary is reused; only ExportState is set, to ON
						// or OFF.
						cosExport[PdfNames.ExportState] = value == PdfOptionalContentGroupExportState.AlwaysExport ? PdfNames.ON : PdfNames.OFF;
					}
				}
			}
		}
	}
}
