/*
 * Internal integer constants named after zlib window sizes and status codes; Ok is zero and the
 * three error codes are negative.
 */
using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
	internal static class ZlibConstants
	{
		internal const int MaxWindowBits = 15,
							DefaultWindowBits = 15,
							Ok = 0,
							StreamEnd = 1,
							NeedDictionary = 2,
							StreamError = -2,
							DataError = -3,
							BufferError = -5,
							parentUrl = 16384,
							uriList = 1024;

	}
}
