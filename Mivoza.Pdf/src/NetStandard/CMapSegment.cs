using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A segment of a CMap's code to CID mapping: codes from Low to Low + CloneBuilder,
	/// mapped as the kind Kind says, starting at Cid.
	/// </summary>
	internal class CMapSegment
	{
		private ushort low;
		private ushort span;
		private CommandHelper kind;
		private ushort cid;

		internal CMapSegment()
		{
		}

		internal CMapSegment(ushort low, ushort span, CommandHelper kind, ushort cid)
		{
			this.low = low;
			this.span = span;
			this.kind = kind;
			this.cid = cid;
		}

		/// <summary>
		/// The first code.
		/// </summary>
		internal ushort Low
		{
			get { return low; }
			set { low = value; }
		}

		/// <summary>
		/// The number of codes after the first.
		/// </summary>
		internal ushort Span
		{
			get { return span; }
			set { span = value; }
		}

		/// <summary>
		/// The last code.
		/// </summary>
		internal int High
		{
			get { return low + span; }
		}

		/// <summary>
		/// How the codes map: a single code, a range of consecutive CIDs, a list in the CMap's
		/// shared CID array, or a code with several values.
		/// </summary>
		internal CommandHelper Kind
		{
			get { return kind; }
			set { kind = value; }
		}

		/// <summary>
		/// The CID of the first code (or the start in the shared CID array).
		/// </summary>
		internal ushort Cid
		{
			get { return cid; }
			set { cid = value; }
		}

		/// <summary>
		/// Orders segments by their first code.
		/// </summary>
		internal static readonly Comparison<CMapSegment> CompareByLow = (a, b) => a.low.CompareTo(b.low);
	}
}
