/*
 * Kinds of PDF token: numbers, references, keywords, delimiters, names, strings, plus end-of-file
 * and invalid markers.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum PdfTokenType
	{
		Integer,
		Real,
		Reference,
		True,
		False,
		Trailer,
		Obj,
		EndObj,
		Null,
		Stream,
		EndStream,
		StartXref,
		Xref,
		Keyword,
		EndOfFile,
		Invalid,
		DictionaryStart,
		DictionaryEnd,
		ArrayStart,
		ArrayEnd,
		ProcedureStart,
		ProcedureEnd,
		Name,
		String
	}
}
