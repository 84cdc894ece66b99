using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Rendition action that links a screen annotation (/AN) to /R and an operation number (/OP).
	/// </summary>
	internal class DirectoryFactory : PdfAction
	{
		protected NetworkToken idHandle;

		internal NetworkToken CloseAspect
		{
			get
			{
				return idHandle;
			}
			set
			{
				idHandle = value;
				if (idHandle != null)
				{
					base.CosAction[PdfNames.R] = idHandle.ListMemory;
				}
				else
				{
					base.CosAction[PdfNames.R] = null;
				}
			}
		}

		internal PdfScreenAnnotation ExitActivity
		{
			set
			{
				// A null value throws here; there is no way to clear /AN.
				base.CosAction[PdfNames.AN] = value.GenerateEditor;
			}
		}

		internal int UpdateAction
		{
			get
			{
				return base.CosAction.RemovePlugin("/OP", 0);
			}
			set
			{
				base.CosAction[PdfNames.OP] = new PdfCosNumber(value);
			}
		}

		internal DirectoryFactory()
			: this(new PdfCosDictionaryContainer())
		{
			base.CosAction[PdfNames.Type] = PdfNames.Action;
			base.CosAction[PdfNames.S] = PdfNames.Rendition;
			// A new action starts with a fresh NetworkToken under /R and operation 0.
			CloseAspect = new NetworkToken();
			UpdateAction = 0;
			// Clears any /Next chain.
			base.CosAction[PdfNames.Next] = null;
		}

		internal DirectoryFactory(PdfCosDictionary address)
			: base(address)
		{
			// /R is wrapped only when it is a dictionary container; otherwise CloseAspect stays
			// null.
			if (address[PdfNames.R] is PdfCosDictionaryContainer address2)
			{
				idHandle = new NetworkToken(address2);
			}
		}
	}
}
