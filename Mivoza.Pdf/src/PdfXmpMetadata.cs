/*
 * Keeps a document's XMP metadata packet in a PDF stream object and rebuilds it from the document
 * information. The Metadata property reads or replaces the raw packet text as UTF-8. Update parses
 * the current packet, or starts a fresh x:xmpmeta/rdf:RDF tree, and finds or adds one
 * rdf:Description each for the dc, pdf and xmp namespaces. When the PDF/UA and PDF/A flags are
 * set, it also finds or adds the matching identification blocks. The tree is then written back
 * into the same stream inside an xpacket wrapper. The small find-or-create helpers at the end let
 * an existing node be reused, so running the update again does not add a second copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf {
/// <summary>
/// Wraps a PdfCosStream. The internal flag and level properties must be set before Update is
/// called, because Update reads them while it builds the PDF/A and PDF/UA blocks.
/// </summary>
public class PdfXmpMetadata {

	/// <summary>
	/// The metadata stream object. Every read and write in this class goes through its
	/// InternalStream or DecodedStream.
	/// </summary>
	private PdfCosStream fData;
	/// <summary>
	/// Read only by Update. When true, Update adds or refreshes the pdfaid part and conformance
	/// entries and the pdfaExtension schema description.
	/// </summary>
	private bool fPdfA;
	/// <summary>
	/// Inserted as text into pdfaid:part, through either the format template or SetContainer.
	/// </summary>
	private string fPdfALevel;
	private string fPdfAConformance;
	/// <summary>
	/// When true, Update makes sure there is a pdfuaid Description with part set to "1".
	/// </summary>
	private bool fPdfUA;
	/// <summary>
	/// Template added verbatim as a raw node when no pdfaExtension Description exists yet.
	/// string.Format fills {0} with fPdfALevel and {1} with fPdfAConformance. Any other brace added
	/// to this text would break that Format call.
	/// </summary>
	private const string cPdfAExtensionDefault=
				"<rdf:Description rdf:about=\"\"\r\n    xmlns:pdfaExtension=\"http://www.aiim.org/pdfa/ns/extension/\"    xmlns:pdfaSchema=\"http://www.aiim.org/pdfa/ns/schema#\"    xmlns:pdfaProperty=\"http://www.aiim.org/pdfa/ns/property#\">\r\n" +
				"<pdfaExtension:schemas>\r\n" +
				"   <rdf:Bag>\r\n" +
				"      <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"         <pdfaSchema:namespaceURI>http://ns.adobe.com/pdf/1.3/</pdfaSchema:namespaceURI>\r\n" +
				"         <pdfaSchema:prefix>pdf</pdfaSchema:prefix>\r\n" +
				"         <pdfaSchema:schema>Adobe PDF Schema</pdfaSchema:schema>\r\n" +
				"         <pdfaSchema:property>\r\n" +
				"            <rdf:Seq>\r\n" +
				"               <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n" +
				"                  <pdfaProperty:description>A name object indicating whether the document has been modified to include trapping information</pdfaProperty:description>\r\n" +
				"                  <pdfaProperty:name>Trapped</pdfaProperty:name>\r\n" +
				"                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n" +
				"               </rdf:li>\r\n" +
				"            </rdf:Seq>\r\n" +
				"         </pdfaSchema:property>\r\n" +
				"      </rdf:li>\r\n" +
				"      <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"         <pdfaSchema:namespaceURI>http://ns.adobe.com/xap/1.0/mm/</pdfaSchema:namespaceURI>\r\n" +
				"         <pdfaSchema:prefix>xmpMM</pdfaSchema:prefix>\r\n" +
				"         <pdfaSchema:schema>XMP Media Management Schema</pdfaSchema:schema>\r\n" +
				"         <pdfaSchema:property>\r\n" +
				"            <rdf:Seq>\r\n" +
				"               <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n" +
				"                  <pdfaProperty:description>UUID based identifier for specific incarnation of a document</pdfaProperty:description>\r\n" +
				"                  <pdfaProperty:name>InstanceID</pdfaProperty:name>\r\n" +
				"                  <pdfaProperty:valueType>URI</pdfaProperty:valueType>\r\n" +
				"               </rdf:li>\r\n" +
				"            </rdf:Seq>\r\n" +
				"         </pdfaSchema:property>\r\n" +
				"      </rdf:li>\r\n" +
				"      <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"         <pdfaSchema:namespaceURI>http://www.aiim.org/pdfa/ns/id/</pdfaSchema:namespaceURI>\r\n" +
				"         <pdfaSchema:prefix>pdfaid</pdfaSchema:prefix>\r\n" +
				"         <pdfaSchema:schema>PDF/A ID Schema</pdfaSchema:schema>\r\n" +
				"         <pdfaSchema:property>\r\n" +
				"            <rdf:Seq>\r\n" +
				"               <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n" +
				"                  <pdfaProperty:description>Part of PDF/A standard</pdfaProperty:description>\r\n" +
				"                  <pdfaProperty:name>part</pdfaProperty:name>\r\n" +
				"                  <pdfaProperty:valueType>Integer</pdfaProperty:valueType>\r\n" +
				"               </rdf:li>\r\n" +
				"               <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n" +
				"                  <pdfaProperty:description>Amendment of PDF/A standard</pdfaProperty:description>\r\n" +
				"                  <pdfaProperty:name>amd</pdfaProperty:name>\r\n" +
				"                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n" +
				"               </rdf:li>\r\n" +
				"               <rdf:li rdf:parseType=\"Resource\">\r\n" +
				"                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n" +
				"                  <pdfaProperty:description>Conformance level of PDF/A standard</pdfaProperty:description>\r\n" +
				"                  <pdfaProperty:name>conformance</pdfaProperty:name>\r\n" +
				"                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n" +
				"               </rdf:li>\r\n" +
				"            </rdf:Seq>\r\n" +
				"         </pdfaSchema:property>\r\n" +
				"      </rdf:li>\r\n" +
				"   </rdf:Bag>\r\n" +
				"</pdfaExtension:schemas>\r\n" +
				"</rdf:Description>\r\n" +
				"<rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\r\n" +
				"    <pdfaid:part>{0}</pdfaid:part>\r\n" +
				"    <pdfaid:conformance>{1}</pdfaid:conformance>\r\n" +
				"</rdf:Description>\r\n";
	private string fid;
	private string fuser;
	private string furl;
	/// <summary>
	/// PDF/UA counterpart of the PDF/A template, with one {0} placeholder for the part. Update
	/// builds the pdfuaid node through UpdatePdfUA instead of formatting this text.
	/// </summary>
	private const string cPdfUADefault=
				"<rdf:Description rdf:about=\"\" xmlns:pdfuaid=\"http://www.aiim.org/pdfua/ns/id/\">\r\n" +
				"    <pdfuaid:part>{0}</pdfuaid:part>\r\n" +
				"</rdf:Description>\r\n";

	/// <summary>
	/// Builds a new, empty metadata stream tagged with Type Metadata and Subtype XML. It presets
	/// PDF/A level "1" and conformance "B", so a later Update with PdfA set has values to write.
	/// </summary>
	public PdfXmpMetadata(){

		fData=new PdfCosStream();
		fData[PdfNames.Type]=PdfNames.Metadata;
		fData[PdfNames.Subtype]=PdfNames.XML;
		fData.InternalStream=new PdfBlockStream();
		fPdfALevel="1";
		fPdfAConformance="B";

	}

	/// <summary>
	/// Wraps a stream that already exists and keeps its current content. The PDF/A level and
	/// conformance stay null here unless they are set. string.Format then writes them as empty text
	/// in the template.
	/// </summary>
	internal PdfXmpMetadata(PdfCosStream data) {
		this.fData=data;
	}

	internal PdfCosStream Data=>fData;

		internal bool PdfA{
		get=>fPdfA;
		set=>fPdfA=value;
	}

	internal string PdfALevel{
		get=>fPdfALevel;
		set=>fPdfALevel=value;
	}

	internal string PdfAConformance{
		get=>fPdfAConformance;
		set=>fPdfAConformance=value;
	}

	internal bool PdfUA{
		get=>fPdfUA;
		set=>fPdfUA=value;
	}

	internal string PdfId{
		get=>fid;
		set=>fid=value;
	}

	internal string PdfUser{
		get=>fuser;
		set=>fuser=value;
	}

	internal string PdfUrl{
		get=>furl;
		set=>furl=value;
	}

	/// <summary>
	/// The getter decodes the stream and reads its bytes as UTF-8. The setter replaces the bytes
	/// with the UTF-8 form of the value and clears the Filter, so the new bytes are stored
	/// unencoded. A null value is stored as an empty stream.
	/// </summary>
	public string Metadata {
		get {
			var data = ((PdfBlockStream)fData.DecodedStream) . ToArray();
			return System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
		}
		set {
			if (value == null) {value = "";}
			var bdata = System.Text.Encoding.UTF8.GetBytes(value);
			fData[PdfNames.Filter] = null;
			// The stream is truncated before writing, so a shorter value leaves no trailing bytes
			// from the old packet.
			fData.InternalStream.SetLength(0 );
			fData.InternalStream.Write(bdata, 0, bdata.Length);
		}
	}

	/// <summary>
	/// Merges the document information into the current packet. Existing nodes that this method
	/// does not touch are kept. The whole rebuild runs inside a try whose catch is empty, so any
	/// exception stops the update without reaching the caller.
	/// </summary>
	internal void Update(PdfDocumentInformation docinfo) {
		var document = new XmlDocument();
		var loadedDocument = new XmlDocument();
		try {
			var cache = new XmlNameCache();
			// An empty stream skips parsing. The root stays null and a new x:xmpmeta root is made
			// below.
			if (this.fData.InternalStream.Length > 0) {
				loadedDocument.Load(fData.DecodedStream);
				if ( loadedDocument.Root!=null) {
					// Only a root whose local name is xmpmeta is used as is. Any other root is
					// kept in loadedDocument so it can be placed under a new xmpmeta root. For
					// example, a packet whose root is a bare rdf:RDF becomes x:xmpmeta/rdf:RDF,
					// and the lookup below then finds it.
					if ( loadedDocument.Root.Name.LocalName == "xmpmeta") {
						document = loadedDocument;
						loadedDocument = null;
					}
				}
			}
			// Document.Root is still null here if the stream was empty, if the parse gave no root,
			// or if the root was not xmpmeta.
			if (document . Root == null) {
				document . Root = new XmlNode(cache . GetName("x:xmpmeta"));
				document . Root.Attributes = new Dictionary < XmlName, string >();
				document.Root.Attributes[cache.GetName("xmlns:x")] = "adobe:ns:meta/";
				document.Root.XmlNamespace = cache.GetName("xmlns:x");
				if (loadedDocument != null) {
					if ( loadedDocument.Root!=null) {
						document . Root . ChildNodes.Add( loadedDocument . Root);
						// ParentNode is set by hand after every ChildNodes.Add in this class.
						// Adding a node to a list does not set its parent.
						loadedDocument . Root . ParentNode = document . Root;
						loadedDocument = null;
					}
				}
			}

			// If rdf:RDF is missing, for example after a fresh root or a wrapped root with a
			// different name, a new one is appended with its own xmlns:rdf declaration.
			var rdf = document.Root.SelectSingleNode("rdf:RDF");
			if (rdf == null) {
				rdf = new XmlNode(cache.GetName("rdf:RDF"));
				rdf.Attributes = new Dictionary < XmlName, string >();
				rdf.Attributes[cache.GetName("xmlns:rdf")] = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
				rdf.XmlNamespace = cache.GetName("xmlns:rdf");
				document . Root . ChildNodes.Add(rdf);
				rdf.ParentNode = document . Root;
			}
			XmlNode node;
			// The dc Description is looked up by its xmlns:dc declaration. dc:format is written
			// only when the block is first made. An existing block keeps whatever format it
			// already has.
			var dc = rdf.SelectSingleNode("rdf:Description", "xmlns:dc", null);
			if (dc == null) {
				dc = new XmlNode(cache.GetName("rdf:Description"));
				dc.Attributes = new Dictionary < XmlName, string >();
				dc.Attributes[cache.GetName("rdf:about")] = "";
				dc.Attributes[cache.GetName("xmlns:dc")] = "http://purl.org/dc/elements/1.1/";
				rdf.ChildNodes.Add(dc);
				dc.ParentNode = rdf;
				node = new XmlNode(cache.GetName("dc:format"));
				node.Content = "application/pdf";
				dc.ChildNodes.Add(node);
				node.ParentNode = dc;
			}
			UpdateDc(dc, cache, docinfo);
			// Each of the pdf and xmp blocks is found or made the same way as dc, then filled by
			// its Update method. The order only sets where new blocks go in rdf:RDF.
			var pdf = rdf.SelectSingleNode("rdf:Description", "xmlns:pdf", null);
			if (pdf == null) {
				pdf = new XmlNode(cache.GetName("rdf:Description"));
				pdf.Attributes = new Dictionary < XmlName, string >();
				pdf.Attributes[cache.GetName("rdf:about")] = "";
				pdf.Attributes[cache.GetName("xmlns:pdf")] = "http://ns.adobe.com/pdf/1.3/";
				rdf.ChildNodes.Add(pdf);
				pdf.ParentNode = rdf;
			}
			UpdatePdf(pdf, cache, docinfo);
			var xmp = rdf.SelectSingleNode("rdf:Description", "xmlns:xmp", null);
			if (xmp == null) {
				xmp = new XmlNode(cache.GetName("rdf:Description"));
				xmp.Attributes = new Dictionary < XmlName, string >();
				xmp.Attributes[cache.GetName("rdf:about")] = "";
				xmp.Attributes[cache.GetName("xmlns:xmp")] = "http://ns.adobe.com/xap/1.0/";
				rdf.ChildNodes.Add(xmp);
				xmp.ParentNode = rdf;
			}
			UpdateXmp(xmp, cache, docinfo);
			if (fPdfUA) {
				// The pdfuaid block is added or refreshed only while the flag is set. Clearing the
				// flag later does not remove a block that is already there.
				var pdfua = rdf.SelectSingleNode("rdf:Description", "xmlns:pdfuaid", null);
				if (pdfua == null) {
					pdfua = new XmlNode(cache.GetName("rdf:Description"));
					pdfua.Attributes = new Dictionary < XmlName, string >();
					pdfua.Attributes[cache.GetName("rdf:about")] = "";
					pdfua.Attributes[cache.GetName("xmlns:pdfuaid")] = "http://www.aiim.org/pdfua/ns/id/";
					rdf.ChildNodes.Add(pdfua);
					pdfua.ParentNode = rdf;
				}
				UpdatePdfUA(pdfua, cache);
			}
			if (fPdfA) {
				var pdfaext = rdf.SelectSingleNode("rdf:Description", "xmlns:pdfaExtension", null);
				// If an extension Description already exists, UpdatePdfA writes pdfaid:part and
				// conformance into it. A separate pdfaid Description would then repeat those
				// values, so it is removed, unless the lookup returned the same node.
				if (pdfaext != null) {
					var pdfaidext = rdf.SelectSingleNode("rdf:Description", "xmlns:pdfaid", null);
					if (pdfaidext != null && pdfaidext != pdfaext) {
						rdf.ChildNodes.Remove(pdfaidext);
					}
					UpdatePdfA(pdfaext, cache);
				} else {
					// With no extension block, the whole template is added as raw text. Its
					// content is not visible to the SelectSingleNode lookups in this run.
					pdfaext = new XmlRawNode(string.Format(cPdfAExtensionDefault, this . fPdfALevel , this . fPdfAConformance ));
					rdf.ChildNodes.Add(pdfaext);
					pdfaext.ParentNode = rdf;
				}
			}
			// The stream is truncated only after the tree has been built. Parsing has already read
			// the old content through DecodedStream before this point. The packet is written
			// unencoded, so a filter of the loaded stream is removed as in the Metadata setter.
			fData[PdfNames.Filter] = null;
			// DecodeParms is cleared along with Filter, so no decode parameters remain for a
			// filter that has been removed.
			fData[PdfNames.DecodeParms] = null;
			fData.InternalStream.SetLength(0);
			// The xpacket header goes straight into the stream before the XmlWriter is created.
			// OmitXmlDeclaration below keeps an XML declaration from being written after it.
			Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteText(fData.InternalStream, "<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\r\n");
			var settings = new System.Xml.XmlWriterSettings();
			settings.Encoding = System.Text.Encoding.UTF8;
			settings.Indent = true;
			// With CheckCharacters off, field values holding characters that are not allowed in
			// XML are written as given, and the writer does not throw on them.
			settings.CheckCharacters = false;
			settings.OmitXmlDeclaration = true;
			var writer = System.Xml.XmlWriter.Create(fData.InternalStream, settings);
			document.Root.Save(writer);
			// Flush pushes the writer's buffered output into the stream before the closing xpacket
			// text is written. Without it, the trailer could land ahead of the XML.
			writer.Flush();
			Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteText(fData.InternalStream, "\r\n<?xpacket end=\"w\"?>");
		} catch{
		}
	}

	/// <summary>
	/// Rebuilds dc:title, dc:description and dc:creator on every call. Each one's old children are
	/// cleared, and a single rdf:li holds the current value. dc:subject is rebuilt only when the
	/// keywords are not empty. Otherwise an existing dc:subject is left as it was.
	/// </summary>
	private void UpdateDc(XmlNode node,XmlNameCache cache,PdfDocumentInformation docinfo) {
		var nodetitle = node.SelectSingleNode("dc:title");
		if (nodetitle == null) {
			nodetitle = new XmlNode(cache.GetName("dc:title"));
			node.ChildNodes.Add(nodetitle);
			nodetitle.ParentNode = node;
		}
		nodetitle.ChildNodes.Clear();
		var nodetitlealt = new XmlNode(cache.GetName("rdf:Alt"));
		nodetitle.ChildNodes.Add(nodetitlealt);
		nodetitlealt.ParentNode = nodetitle;
		var nodetitleli = new XmlNode(cache.GetName("rdf:li"));
		nodetitlealt.ChildNodes.Add(nodetitleli);
		nodetitleli.ParentNode = nodetitlealt;
		nodetitleli.Attributes = new Dictionary < XmlName, string >();
		// x-default marks the only entry in the rdf:Alt language alternative.
		nodetitleli.Attributes[cache.GetName("xml:lang")] = "x-default";
		nodetitleli.Content = docinfo.Title;
		var nodedescr = node.SelectSingleNode("dc:description");
		if (nodedescr == null) {
			nodedescr = new XmlNode(cache.GetName("dc:description"));
			node.ChildNodes.Add(nodedescr);
			nodedescr.ParentNode = node;
		}
		nodedescr.ChildNodes.Clear();
		var nodedescralt = new XmlNode(cache.GetName("rdf:Alt"));
		nodedescr.ChildNodes.Add(nodedescralt);
		nodedescralt.ParentNode = nodedescr;
		var nodedescrli = new XmlNode(cache.GetName("rdf:li"));
		nodedescralt.ChildNodes.Add(nodedescrli);
		nodedescrli.ParentNode = nodedescralt;
		nodedescrli.Attributes = new Dictionary < XmlName, string >();
		nodedescrli.Attributes[cache.GetName("xml:lang")] = "x-default";
		nodedescrli.Content = docinfo.Subject;
		if (docinfo.Keywords.Length > 0) {
			var nodekeywords = node.SelectSingleNode("dc:subject");
			if (nodekeywords == null) {
				nodekeywords = new XmlNode(cache.GetName("dc:subject"));
				node.ChildNodes.Add(nodekeywords);
				nodekeywords.ParentNode = node;
			}
			nodekeywords.ChildNodes.Clear();
			var nodekeywordsbag = new XmlNode(cache.GetName("rdf:Bag"));
			nodekeywords.ChildNodes.Add(nodekeywordsbag);
			nodekeywordsbag.ParentNode = nodekeywords;
			// Keywords are split on both commas and semicolons and each piece is trimmed. For
			// example, "red, blue;green" gives three bag items: red, blue and green. "a,,b" gives
			// an empty item between a and b.
			var keywords = docinfo.Keywords.Split(new char[] {',',';'});
			int i;
			for(i=0;i<keywords.Length;i++){
				nodedescrli = new XmlNode(cache.GetName("rdf:li"));
				nodekeywordsbag.ChildNodes.Add(nodedescrli);
				nodedescrli.ParentNode = nodekeywordsbag;
				nodedescrli.Content = keywords[i].Trim ();
			}
		}
		var nodecreator = node.SelectSingleNode("dc:creator");
		if (nodecreator == null) {
			nodecreator = new XmlNode(cache.GetName("dc:creator"));
			node.ChildNodes.Add(nodecreator);
			nodecreator.ParentNode = node;
		}
		nodecreator.ChildNodes.Clear();
		var nodecreatorseq = new XmlNode(cache.GetName("rdf:Seq"));
		nodecreator.ChildNodes.Add(nodecreatorseq);
		nodecreatorseq.ParentNode = nodecreator;
		// The nodedescrli variable is reused for the single creator entry. The Author string goes
		// in as one rdf:Seq item and is not split.
		nodedescrli = new XmlNode(cache.GetName("rdf:li"));
		nodecreatorseq.ChildNodes.Add(nodedescrli);
		nodedescrli.ParentNode = nodecreatorseq;
		nodedescrli.Content = docinfo.Author;
	}

	/// <summary>
	/// pdf:Keywords holds the keywords string unsplit, unlike the bag in dc:subject. Both
	/// pdf:Keywords and pdf:Producer are overwritten on each call.
	/// </summary>
	private void UpdatePdf(XmlNode node,XmlNameCache cache,PdfDocumentInformation docinfo) {
		var df = node.SelectSingleNode("pdf:Keywords");
		if (df == null) {
			df = new XmlNode(cache.GetName("pdf:Keywords"));
			node.ChildNodes.Add(df);
			df.ParentNode = node;
		}
		df.Content = docinfo.Keywords;
		df = node.SelectSingleNode("pdf:Producer");
		if (df == null) {
			df = new XmlNode(cache.GetName("pdf:Producer"));
			node.ChildNodes.Add(df);
			df.ParentNode = node;
		}
		df.Content = docinfo.Producer;
	}

	/// <summary>
	/// The creation and modification dates are written as strings formatted by
	/// PdfValueConverter.FormatXmpDate. The creator tool is copied as is. Each node is found or
	/// appended, then overwritten.
	/// </summary>
	private void UpdateXmp(XmlNode node,XmlNameCache cache,PdfDocumentInformation docinfo) {
		var df = node.SelectSingleNode("xmp:CreatorTool");
		if (df == null) {
			df = new XmlNode(cache.GetName("xmp:CreatorTool"));
			node.ChildNodes.Add(df);
			df.ParentNode = node;
		}
		df.Content = docinfo.Creator;
		df = node.SelectSingleNode("xmp:CreateDate");
		if (df == null) {
			df = new XmlNode(cache.GetName("xmp:CreateDate"));
			node.ChildNodes.Add(df);
			df.ParentNode = node;
		}
		df.Content = Mivoza.Pdf.NetStandard.PdfValueConverter.FormatXmpDate(docinfo.CreationDate);
		df = node.SelectSingleNode("xmp:ModifyDate");
		if (df == null) {
			df = new XmlNode(cache.GetName("xmp:ModifyDate"));
			node.ChildNodes.Add(df);
			df.ParentNode = node;
		}
		df.Content = Mivoza.Pdf.NetStandard.PdfValueConverter.FormatXmpDate(docinfo.ModifyDate);
	}

	/// <summary>
	/// Declares the pdfuaid namespace on the node itself and sets part to the fixed value "1". The
	/// cPdfUADefault template is not used here.
	/// </summary>
	private void UpdatePdfUA(XmlNode node,XmlNameCache cache) {
		SetNamespace(node, "pdfuaid", "http://www.aiim.org/pdfua/ns/id/", cache);
		SetContainer(node, "pdfuaid:part", "1", cache);
	}

	/// <summary>
	/// Refreshes an existing extension Description. It declares the pdfaid, pdfaSchema and
	/// pdfaProperty namespaces on that node, then writes part and conformance from the fields. It
	/// also makes sure a pdfaExtension:schemas child exists. Its contents are not filled here.
	/// </summary>
	private void UpdatePdfA(XmlNode node,XmlNameCache cache) {
		SetNamespace(node, "pdfaid", "http://www.aiim.org/pdfa/ns/id/", cache);
		SetNamespace(node, "pdfaSchema", "http://www.aiim.org/pdfa/ns/schema#", cache);
		SetNamespace(node, "pdfaProperty", "http://www.aiim.org/pdfa/ns/property#", cache);
		SetContainer(node, "pdfaid:part", fPdfALevel, cache);
		SetContainer(node, "pdfaid:conformance", fPdfAConformance, cache);
		GetContainer(node, "pdfaExtension:schemas", cache);
	}

	/// <summary>
	/// Makes sure the extensions node has an rdf:Bag. It then finds or adds the PDF, Media
	/// Management and PDF/A ID schema entries in that order, the same three schemas the default
	/// template lists.
	/// </summary>
	private void UpdateSchemas(XmlNode extensions,XmlNameCache cache) {
		var schemas = GetContainer(extensions, "rdf:Bag", cache);
		AddPdfSchema(schemas . ChildNodes, cache);
		AddMediaManagementSchema(schemas . ChildNodes, cache);
		AddPdfAIdSchema(schemas . ChildNodes, cache);
	}

	/// <summary>
	/// The schema item is matched by its namespaceURI value, so a second call updates the same
	/// rdf:li rather than adding another. Prefix and schema name are then overwritten.
	/// </summary>
	private void AddPdfSchema(List<XmlNode> items,XmlNameCache cache) {
		var li = FindOrCreateItemByEqualContainerValue(items, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", cache);
		SetContainer(li, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", cache);
		SetContainer(li, "pdfaSchema:prefix", "pdf", cache);
		SetContainer(li, "pdfaSchema:schema", "Adobe PDF Schema", cache);
		var properties = GetContainer(li, "pdfaSchema:property", cache);
		var property = GetContainer(properties, "rdf:Seq", cache);
		AddProperty(property . ChildNodes, "Trapped", "internal", "A name object indicating whether the document has been modified to include trapping information", "Text", cache);
	}

	private void AddMediaManagementSchema(List<XmlNode> items,XmlNameCache cache) {
		var li = FindOrCreateItemByEqualContainerValue(items, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", cache);
		SetContainer(li, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", cache);
		SetContainer(li, "pdfaSchema:prefix", "xmpMM", cache);
		SetContainer(li, "pdfaSchema:schema", "XMP Media Management Schema", cache);
		var properties = GetContainer(li, "pdfaSchema:property", cache);
		var property = GetContainer(properties, "rdf:Seq", cache);
		AddProperty(property . ChildNodes, "InstanceID", "internal", "UUID based identifier for specific incarnation of a document", "URI", cache);
	}

	/// <summary>
	/// Declares the three pdfaid properties, part, amd and conformance, each matched by name inside
	/// the schema's rdf:Seq.
	/// </summary>
	private void AddPdfAIdSchema(List<XmlNode> items,XmlNameCache cache) {
		var li = FindOrCreateItemByEqualContainerValue(items, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", cache);
		SetContainer(li, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", cache);
		SetContainer(li, "pdfaSchema:prefix", "pdfaid", cache);
		SetContainer(li, "pdfaSchema:schema", "PDF/A ID Schema", cache);
		var properties = GetContainer(li, "pdfaSchema:property", cache);
		var property = GetContainer(properties, "rdf:Seq", cache);
		AddProperty(property . ChildNodes, "part", "internal", "Part of PDF/A standard", "Integer", cache);
		AddProperty(property . ChildNodes, "amd", "internal", "Amendment of PDF/A standard", "Text", cache);
		AddProperty(property . ChildNodes, "conformance", "internal", "Conformance level of PDF/A standard", "Text", cache);
	}

	/// <summary>
	/// The property item is matched by its name. Category, description, name and value type are
	/// then set, so an existing item ends up with these exact values.
	/// </summary>
	private void AddProperty(List<XmlNode> items,string name,string category,string description,string valueType,XmlNameCache cache) {
		var li = FindOrCreateItemByEqualContainerValue(items, "pdfaProperty:name", name, cache);
		SetContainer(li, "pdfaProperty:category", category, cache);
		SetContainer(li, "pdfaProperty:description", description, cache);
		SetContainer(li, "pdfaProperty:name", name, cache);
		SetContainer(li, "pdfaProperty:valueType", valueType, cache);
	}

	/// <summary>
	/// Linear scan over the items. The first one whose child with the given name has content
	/// exactly equal to the value is returned, compared as strings with ==. Items without that
	/// child are skipped. If nothing matches, a new item is appended and returned.
	/// </summary>
	private XmlNode FindOrCreateItemByEqualContainerValue(List<XmlNode> items,string containerName,string containerValue,XmlNameCache cache) {
		XmlNode result = null;
		for(int i = 0; i < items.Count; i++){
			var p1 = items[i].SelectSingleNode(containerName);
			if (p1 != null) {
				if (p1.Content == containerValue) {
					result = items[i];
					break;
				}
			}
		}
		if (result == null) { result = CreateItem(items, cache); }
		return result;
	}

	/// <summary>
	/// Adds an rdf:li with parseType Resource to the given list and returns it. The caller then
	/// fills in its child containers.
	/// </summary>
	private XmlNode CreateItem(List<XmlNode> items,XmlNameCache cache) {
		var li = new XmlNode(cache.GetName("rdf:li"));
		li . Attributes[cache . GetName("rdf:parseType")] = "Resource";
		items.Add(li);
		return li;
	}

	/// <summary>
	/// Either way the declaration ends up equal to namespaceUri. An existing declaration is only
	/// written when its value differs.
	/// </summary>
	private void SetNamespace(XmlNode node,string prefix,string namespaceUri, XmlNameCache cache) {
		var attr = cache.GetName("xmlns:" + prefix);
		if (node.Attributes.ContainsKey(attr)) {
			if (node.Attributes[attr] != namespaceUri) {
				node.Attributes[attr] = namespaceUri;
			}
		}
		else {
			node.Attributes[attr] = namespaceUri;
		}
	}

	/// <summary>
	/// Returns the first child with the given qualified name, or a new empty one appended at the
	/// end. Existing content is left untouched.
	/// </summary>
	private XmlNode GetContainer(XmlNode parent,string name, XmlNameCache cache) {
		var node = parent.SelectSingleNode(name);
		if (node == null) {
			node = new XmlNode(cache.GetName(name));
			parent.ChildNodes.Add(node);
			node.ParentNode = parent;
		}
		return node;
	}

	/// <summary>
	/// Same lookup or append as GetContainer, but the node's content is always replaced. Repeated
	/// calls with the same name change the same node rather than adding new ones.
	/// </summary>
	private XmlNode SetContainer(XmlNode parent,string name,string content, XmlNameCache cache) {
		var node = parent.SelectSingleNode(name);
		if (node == null) {
			node = new XmlNode(cache.GetName(name));
			parent.ChildNodes.Add(node);
			node.ParentNode = parent;
		}
		node.Content = content;
		return node;
	}

}
}
