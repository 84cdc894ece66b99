/*
 * Manages a PDF document's interactive form through the AcroForm dictionary in its catalog. The
 * constructor finds or creates that dictionary. LoadFields builds the field collection from its
 * /Fields tree and attaches each widget to the page whose /Annots array lists it. AddField and
 * RemoveField splice field dictionaries into and out of that tree by partial name. ImportData
 * reads FDF, XFDF or a plain XML layout and passes each value to the field with the matching full
 * name, while ExportData walks the same /Fields tree to write those three formats. FlattenFields
 * turns the widgets into page content and then swaps in an empty AcroForm dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Wraps the catalog's /AcroForm dictionary and the field collections built from it; one
    /// instance is tied to one PdfFixedDocument.
    /// </summary>
    public class PdfForm
	{
	    /// <summary>
	    /// Flag exposed to other code through JustFlattened; no method in this class reads or sets
	    /// it.
	    /// </summary>
	    private bool bJustFlattened;
	    /// <summary>
	    /// Starts empty in the constructor; the internal PreviousValues setter can replace the
	    /// whole dictionary.
	    /// </summary>
	    private Dictionary<string, object> m_previousValues;
	    /// <summary>
	    /// Never null after construction, because the FormFillOptions setter rejects null.
	    /// </summary>
	    private PdfFormFillOptions _fillOptions;
	    /// <summary>
	    /// The dictionary stored under /AcroForm in the catalog; ClearForm replaces it with a new,
	    /// empty one.
	    /// </summary>
	    private Core.Cos.PdfCosDictionary m_acroFormCosDictionary;
		private PdfFixedDocument m_document;
	    private PdfFieldCollection m_fields;
	    /// <summary>
	    /// Created together with m_fields in the constructor; nothing in this class fills it.
	    /// </summary>
	    private PdfCalculatedFieldCollection m_calculatedFields;

	    /// <summary>
	    /// Uses the catalog's existing /AcroForm dictionary when there is one. Otherwise it creates
	    /// one with an empty /Fields array and stores it in the catalog, so later code can assume
	    /// both exist.
	    /// </summary>
	    internal PdfForm(PdfFixedDocument document, Core.Cos.PdfCosDictionary catalog)
	    {
		    m_document = document;

		    // The `as` cast yields null both when the key is absent and when the entry is not a
		    // dictionary, and both cases lead to a new dictionary.
		    this.m_acroFormCosDictionary = catalog[Core.PdfNames.AcroForm] as Core.Cos.PdfCosDictionary;
		    if (m_acroFormCosDictionary == null)
		    {
			    m_acroFormCosDictionary = new Core.Cos.PdfCosDictionaryContainer();
			    this.m_acroFormCosDictionary[Core.PdfNames.Fields] = new Core.Cos.PdfCosArray();
			    catalog[Core.PdfNames.AcroForm] = this.m_acroFormCosDictionary;
		    }
		    m_fields = new PdfFieldCollection(this);
		    m_calculatedFields = new PdfCalculatedFieldCollection(this);

		    this.m_previousValues = new Dictionary<string, object>();
		    this._fillOptions = new PdfFormFillOptions();
	    }
		
        internal bool JustFlattened
        {
		    get => bJustFlattened;
		    set => bJustFlattened = value;
	    }

        internal Dictionary<string, object> PreviousValues
        {
		    get => m_previousValues;
		    set => m_previousValues = value;
	    }

	    /// <summary>
	    /// Gets form fill options object.
	    /// </summary>
		public PdfFormFillOptions FormFillOptions 
		{
			get => _fillOptions;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(FormFillOptions));
                }
                _fillOptions = value;
            }
        }

		/// <summary>
		/// Gets form dictionary.
		/// </summary>
		public Core.Cos.PdfCosDictionary CosDictionary 
		{
			get => m_acroFormCosDictionary;
		    internal set => this.m_acroFormCosDictionary = value;
		}

	    internal PdfFixedDocument Document => this.m_document;

	    /// <summary>
	    /// Gets a value containing form fields.
	    /// </summary>
	    public PdfFieldCollection Fields => m_fields;

	    /// <summary>
	    /// Gets a value containing calculated fields.
	    /// </summary>
	    public PdfCalculatedFieldCollection CalculatedFields => m_calculatedFields;

	    /// <summary>
	    /// Gets or sets a boolean value indicating whether form radio buttons and check boxes are updated on load. The default value is false.
	    /// </summary>
	    public bool NeedAppearances
		{
            // An absent /NeedAppearances key reads as false.
            get => this.m_acroFormCosDictionary.GetKeyValueAsBool(Core.PdfNames.NeedAppearances, false);
		    set => this.m_acroFormCosDictionary[Core.PdfNames.NeedAppearances] = new Core.Cos.PdfCosBoolean(value);
	    }

		/// <summary>
		/// Merges an incoming field into the /Fields tree. If a field named oldFullName already
		/// exists, only the widgets move: each incoming widget is detached from its field and added
		/// to the existing field. Otherwise the field's ancestor chain is matched level by level
		/// against the tree by /T partial name, and the first level with no match is appended at
		/// that point.
		/// </summary>
		internal void AddField(PdfField field, string oldFullName)
	    {
		    if (m_fields[oldFullName] != null)
		    {
                var existingField = m_fields[oldFullName];

                // Both fields are put through SeparateWidget before any widget moves between them.
                existingField.SeparateWidget();
			    field.SeparateWidget();
                for (int i = 0; i < field.Widgets.Count; i++)
                {
                    // The widget's Field link is cleared before it joins the existing field's
                    // widget list.
                    field.Widgets[i].Field = null;
                    existingField.Widgets.Add(field.Widgets[i]);
                }

                return;
            }
            
            Core.Cos.PdfCosDictionary currentCosDictionaryNode = null;
			Core.Cos.PdfCosArray currentCosArray = this.m_acroFormCosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray;
			// The chain is indexed from 0, and entry 0 is looked up in the top-level /Fields
			// array, so entry 0 is the top-level ancestor and the last entry is the deepest
			// dictionary.
			List<Core.Cos.PdfCosDictionary> sortedFieldList = field.AncestorChain;

            // If the top ancestor dictionary is already listed in /Fields, the method leaves the
            // tree as it is.
            if (currentCosArray.IndexOf(sortedFieldList[0]) == -1)
            {
                for (var sortedItemIndex = 0; sortedItemIndex < sortedFieldList.Count; sortedItemIndex++)
                {
	                bool bFoundMatch = false;
	                string partName = sortedFieldList[sortedItemIndex].FetchText("/T");

	                for (var currentIndex = 0; currentIndex < currentCosArray.Length; currentIndex++)
	                {
		                var currentCos = (Core.Cos.PdfCosDictionary)currentCosArray[currentIndex];
		                // Matching is by partial name only. For example, an incoming chain
		                // "address" then "city" finds an existing "address" node and then looks
		                // for "city" among that node's /Kids.
		                if (currentCos.FetchText("/T") == partName)
		                {
			                bFoundMatch = true;
			                currentCosDictionaryNode = currentCos;
			                currentCosArray = currentCosDictionaryNode[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
			                break;
		                }
	                }
                    
		            if (bFoundMatch)
		            {
			            // The whole chain matched. The incoming dictionary's /Kids are moved under
			            // the existing node of the same name, and their /Parent is repointed to
			            // it.
			            if (sortedItemIndex + 1 == sortedFieldList.Count)
			            {
				            FormFieldHelper.GetWidget(currentCosDictionaryNode);
				            FormFieldHelper.GetWidget(sortedFieldList[sortedItemIndex]);
				            var currentKids = currentCosDictionaryNode[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
				            var importKids = sortedFieldList[sortedItemIndex][Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
				            for (int i = 0; i < importKids.Length; i++)
				            {
					            var importKid = importKids[i] as Core.Cos.PdfCosDictionary;
					            currentKids.Add(importKid);
					            importKid[Core.PdfNames.Parent] = currentCosDictionaryNode;
				            }
			            }
			            else if (currentCosArray == null)
			            {
				            return;
			            }
			            continue;
		            }

                    // First level with no match: /Parent is set to the last matched node, or to
                    // null when nothing matched at the top level. The dictionary is then appended,
                    // and any of its own descendants come with it.
                    if (currentCosDictionaryNode != null)
                    {
                        sortedFieldList[sortedItemIndex][Core.PdfNames.Parent] = currentCosDictionaryNode;
                    }
                    else
                    {
                        sortedFieldList[sortedItemIndex][Core.PdfNames.Parent] = null;
                    }

                    currentCosArray.Add(sortedFieldList[sortedItemIndex]);

                    return;
                }
            }
	    }

	    /// <summary>
	    /// Detaches the field's dictionary from its parent's /Kids and keeps climbing while each
	    /// parent it leaves behind has no kids. Example: c is the only kid of b, and b is one of
	    /// two kids of a. Then c leaves b, b leaves a, and the climb stops because a still has a
	    /// kid.
	    /// </summary>
	    internal void RemoveField(PdfField field)
	    {
            var sortKey = field.FieldDictionary;
            var sortKeyParent = sortKey[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
            while (sortKeyParent != null)
            {
                var sortKidsCosArray = sortKeyParent[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
                // A parent without /Kids ends the climb. Top-level fields get the AcroForm
                // dictionary as /Parent in LoadFields, and that dictionary has /Fields instead of
                // /Kids, so the loop stops there.
                if (sortKidsCosArray == null)
                {
                    break;
                }
                sortKey[Core.PdfNames.Parent] = null;
                sortKidsCosArray.Remove(sortKey);
                if (sortKidsCosArray.Length > 0)
                {
                    // The parent still has other kids, so nothing has to be removed from the
                    // top-level /Fields array.
                    sortKey = null;
                    break;
                }
	            sortKey = sortKeyParent;
	            sortKeyParent = sortKey[Core.PdfNames.Parent] as Core.Cos.PdfCosDictionary;
            }

			// Reached with a non-null key when the climb stopped at the top level; that dictionary
			// is then removed from /Fields.
			if(sortKey != null)
                (this.CosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray).Remove(sortKey);
		}

	    /// <summary>
	    /// Rebuilds the field collection from the /Fields array, links each widget to the first
	    /// page whose /Annots array contains its annotation, and then runs UpdateKeys over the tree
	    /// with false.
	    /// </summary>
	    internal void LoadFields()
        {
            if(m_acroFormCosDictionary == null)
                return;

            m_fields.Clear();
            Core.Cos.PdfCosArray cosArray = m_acroFormCosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray;
            
			for (var i = 0; cosArray != null && i < cosArray.Length; i++)
			{
				var fdic = cosArray[i] as Core.Cos.PdfCosDictionary;
				if (fdic != null)
				{
					// Top-level fields without a /Parent get the AcroForm dictionary as their
					// parent; RemoveField relies on this to stop its climb. NeedUpdateKey on the
					// field dictionary is cleared straight after the assignment.
					if (fdic[Core.PdfNames.Parent] == null)
					{
                        fdic[Core.PdfNames.Parent] = m_acroFormCosDictionary;
                        fdic.NeedUpdateKey = false;
                    }
                }
            }

            if (cosArray != null)
            {
                FormFieldHelper.CollectFields(cosArray, m_fields);
            }

  	        for (var i = 0; i < m_fields.Count; i++)
  	        {
		        var field = m_fields[i];
			    field.Form = this;
			    for(var j = 0; j < field.Widgets.Count; j++)
			    {
                    var index = -1;
                    // Pages are checked in order. The loop breaks at the first page that holds the
                    // widget, so a widget listed on several pages is attached to the first of
                    // them.
                    for (var k = 0; k < m_document.Pages.Count; k++)
                    {
                        var dic = m_document.Pages[k].ContentStreamContainer;

                        var annots = dic[Core.PdfNames.Annots] as Core.Cos.PdfCosArray;
                        if (annots == null)
                        {
                            // /Annots may be stored as an indirect reference, in which case it is
                            // loaded through the document's parser.
                            var annotsIndirect = dic[Core.PdfNames.Annots] as Core.Cos.PdfCosIndirectReference;
                            if (annotsIndirect != null)
                            {
                                annots = m_document.File.Parser.LoadObject(annotsIndirect, m_document.File.Parser.SecurityHandler, true, "") as Core.Cos.PdfCosArray;
                            }
                        }
                        if (annots != null)
                        {
                            // First match is by dictionary identity in the array. When that fails,
                            // the widget's LoadedObjectNumber is compared with the object numbers
                            // of the indirect references in /Annots.
                            if (annots.IndexOf(field.Widgets[j].AnnotationDictionary) != -1)
                            {
                                index = k;
                            }
                            else
                            {
	                            if (field.Widgets[j].AnnotationDictionary is Core.Cos.PdfCosDictionaryContainer dictionary)
	                            {
		                            Core.Cos.PdfCosIndirectReference current = null;
		                            for (int annotIndex = 0; annotIndex < annots.Length; annotIndex++)
		                            {
			                            current = annots[annotIndex] as Core.Cos.PdfCosIndirectReference;
			                            if (current != null)
			                            {
				                            if (current.ObjectNumber == dictionary.LoadedObjectNumber)
				                            {
					                            index = k;
				                            }
			                            }
		                            }
	                            }
                            }
                            if (index != -1)
                            {
                                break;
                            }
                        }
                    }

				    // A widget found on no page keeps its Page unset, and this widget adds nothing
				    // to any page's field list.
				    if (index >= 0)
				    {
					    m_document.Pages[index].Fields.AddDirect(field);
					    field.Widgets[j].Page = m_document.Pages[index];
				    }
			    }
  	        }

  	        cosArray = m_acroFormCosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray;

            var processedFieldList = new Dictionary<Core.Cos.PdfCosDictionary, bool>();
            // One random value is drawn for the whole pass and passed unchanged to every
            // RemoveTempKeys call.
            var random = new Random();
            if (cosArray != null)
            {
                UpdateKeys(cosArray, false, processedFieldList, random.Next());
            }
        }

	    /// <summary>
	    /// Drops every field and replaces the catalog's /AcroForm entry with a new dictionary that
	    /// has an empty /Fields array; the old dictionary is no longer referenced from the catalog.
	    /// </summary>
	    internal void ClearForm()
	    {
            // clear current fields
	        m_fields.Clear();

            // create/update new acroform dictionary
	        m_acroFormCosDictionary = new Core.Cos.PdfCosDictionaryContainer();
	        m_acroFormCosDictionary[Core.PdfNames.Fields] = new Core.Cos.PdfCosArray();
	        m_document.File.Catalog[Core.PdfNames.AcroForm] = m_acroFormCosDictionary;
	    }

	    /// <summary>
	    /// Walks the field tree depth-first. It sets NeedUpdateKey on each field dictionary and on
	    /// its /AP /N dictionary, and calls RemoveTempKeys on /AP and /N.
	    /// </summary>
	    internal void UpdateKeys(Core.Cos.PdfCosArray fieldsCosArray, bool needUpdateKeyValue, Dictionary<Core.Cos.PdfCosDictionary, bool> processedFieldList, int randomValue)
	    {
		    for (var i = 0; i < fieldsCosArray.Length; i++)
		    {
			    var fdic = fieldsCosArray[i] as Core.Cos.PdfCosDictionary;
			    if (fdic != null)
			    {
				    // Each dictionary is marked before its kids are visited, so a dictionary
				    // reached twice, or through a loop of /Kids, is handled only once and the
				    // recursion ends.
				    if (!processedFieldList.ContainsKey(fdic))
				    {
					    fdic.NeedUpdateKey = needUpdateKeyValue;
					    processedFieldList[fdic] = true;
					    var kids = fdic[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
					    if (kids != null)
					    {
						    this.UpdateKeys(kids, needUpdateKeyValue, processedFieldList, randomValue);
					    }

					    // The /AP dictionary itself gets RemoveTempKeys but no NeedUpdateKey
					    // change; only /N gets both.
					    var ap = fdic[Core.PdfNames.AP] as Core.Cos.PdfCosDictionary;
					    if (ap != null)
					    {
                            ap.RemoveTempKeys(needUpdateKeyValue, randomValue);
						    var n = ap[Core.PdfNames.N] as Core.Cos.PdfCosDictionary;
						    if (n != null)
						    {
							    n.NeedUpdateKey = needUpdateKeyValue;
							    n.RemoveTempKeys(needUpdateKeyValue, randomValue);
						    }
					    }
				    }
			    }
		    }
	    }

	    /// <summary>
		/// Imports form data from the specified file using the specified format.
		/// </summary>
		/// <param name="fileName">The name of the file to read form data from.</param>
		/// <param name="dataFormat">A value specifying the format of the file.</param>
	    public void ImportData(string fileName, PdfFormDataFormat dataFormat)
	    {
		    System.IO.FileStream stream = null;
		    try
		    {
			    // Opens with FileShare.Read, so other readers can use the file while it is being
			    // read.
			    stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
			    ImportData(stream, dataFormat);
		    }
		    catch
		    {
			    throw;
		    }
		    finally
		    {
			    // Runs on success and on failure, and closes the stream only if opening it
			    // succeeded.
			    stream?.Close();
		    }
	    }

		/// <summary>
		/// Imports form data from the specified stream, in the specified format.
		/// </summary>
		/// <param name="stream">The stream to read form data from.</param>
		/// <param name="dataFormat">A value specifying the format of the file.</param>
	    public void ImportData(Stream stream, PdfFormDataFormat dataFormat)
		{
			if (dataFormat == PdfFormDataFormat.FDF)
			{
                var fdfDocument = FdfReader.Read(stream);
				this.ProcessFDFValues(fdfDocument);
			}

            if (dataFormat == PdfFormDataFormat.XFDF)
            {
                var xfdfDocument = XfdfDocument.Read(stream);
                this.ProcessXFDFValues(xfdfDocument);
            }

            if (dataFormat == PdfFormDataFormat.XML)
            {
                ProcessXMLValues(stream);
            }
        }

	    /// <summary>
	    /// Each FDF entry is looked up by Name. Entries with no matching field are skipped, and an
	    /// exception from one field's import is swallowed so the remaining entries still load.
	    /// </summary>
	    internal void ProcessFDFValues(FdfReader fDFDocument)
	    {
  	        for (var i = 0; i < fDFDocument.Fields.Count; i++)
  	        {
				  var fDFDataset = fDFDocument.Fields[i];
				  var field = m_fields[fDFDataset.Name];
				  if (field != null)
				  {
                      try
				      {
                          field.ImportFdf(fDFDataset);
                      }
                      catch
                      {
                      }
                  }
  	        }
	    }

        /// <summary>
        /// Same pattern as the FDF path, but keyed by the fully qualified name. A null field list
        /// imports nothing.
        /// </summary>
        internal void ProcessXFDFValues(XfdfDocument xfdfDocument)
	    {
            var xfdfDatasets = xfdfDocument.XFDFFields;
            if (xfdfDatasets != null)
            {
                for (var i = 0; i < xfdfDatasets.Count; i++)
                {
                    var field = m_fields[xfdfDatasets[i].FQN];
                    if (field != null)
                    {
                        try
                        {
                            field.ImportXfdf(xfdfDatasets[i]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

	    /// <summary>
	    /// Throws ArgumentException when the root element is not named "fields", before any field
	    /// is changed.
	    /// </summary>
	    private void ProcessXMLValues(Stream stream)
	    {
		    Core.Xml.XmlDocument xmlDocument = new Core.Xml.XmlDocument();
		    xmlDocument.Load(stream);

		    if (xmlDocument.Root.Name.Value != "fields")
            {
                throw new ArgumentException("The XML form data stream is not valid");
		    }

            LoadXMLValues(xmlDocument.Root.ChildNodes);
	    }

	    /// <summary>
	    /// Recursively reads XML field elements, builds each one's dotted full name from its
	    /// ancestors, and imports its values into the matching field; errors from a single field
	    /// are swallowed.
	    /// </summary>
	    private void LoadXMLValues(List<Core.Xml.XmlNode> fieldNodes)
	    {
		    Core.Xml.XmlName originalXmlName = new Core.Xml.XmlName("xfdf:original");
		    for (int index = 0; index < fieldNodes.Count; index++)
		    {
			    bool bFetchValueFromChildNodes = false;
			    string fValue = fieldNodes[index].Content;
			    // By default the element's own content is the only value.
			    string[] fValues = new string[] {fValue};

                if (fieldNodes[index].ChildNodes.Count > 0)
			    {
				    var childValueList = new List<string>();
				    for (int i = 0; i < fieldNodes[index].ChildNodes.Count; i++)
				    {
					    // Child elements with local name "value" turn the element into a
					    // multi-value entry, the layout that BuildXMLField writes for array
					    // values.
					    if (fieldNodes[index].ChildNodes[i].Name.LocalName == "value")
					    {
						    childValueList.Add(fieldNodes[index].ChildNodes[i].Content);
					    }
				    }

				    if (childValueList.Count > 0)
				    {
					    fValues = childValueList.ToArray();
					    bFetchValueFromChildNodes = true;
				    }
			    }

                var node = fieldNodes[index].ParentNode;
                // The element's own name starts the full name only when its values came from value
                // children; otherwise only ancestors contribute, and the element's children are
                // visited below.
                string fqn = bFetchValueFromChildNodes ? fieldNodes[index].Name.LocalName : "";
                while (node.Name.Value != "fields")
                {
                    if (fqn.Length > 0)
                    {
                        fqn = "." + fqn;
                    }
                    // An ancestor carrying xfdf:original contributes that attribute instead of its
                    // element name, matching the "field" elements that BuildXMLField writes for
                    // names XML cannot hold. Example: a city element with a value child, inside
                    // address, inside fields, builds "address.city".
                    if (node.Attributes.ContainsKey(originalXmlName))
                    {
	                    var attributeValue = node.Attributes[originalXmlName];
                        fqn = attributeValue + fqn;
                    }
                    else
                    {  
                        fqn = node.Name.Value + fqn;
                    }
                    node = node.ParentNode;
                }

                var field = m_fields[fqn];
				if (field != null)
				{
					try
				    {
                        field.ImportXmlValues(fValues);
                    }
                    catch
                    {
                    }
                }

				// Elements whose values were not taken from value children are searched again one
				// level down.
				if (fieldNodes[index].ChildNodes != null && !bFetchValueFromChildNodes)
                {
                    LoadXMLValues(fieldNodes[index].ChildNodes);
                }
		    }
	    }

	    /// <summary>
		/// Exports form data to the specified file, in the specified format.
		/// </summary>
		/// <param name="fileName">The name of the file to write form data to.</param>
		/// <param name="format">The format in which to write the form data.</param>
		/// <param name="pdfFileName">A string representation of the path to the PDF file being exported from.</param>
	    public void ExportData(string fileName, PdfFormDataFormat format, string pdfFileName)
	    {
		    System.IO.FileStream stream = null;
		    try
		    {
			    // FileMode.Create makes a new file or truncates an existing one, and
			    // FileShare.None blocks other access while writing.
			    stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
			    ExportData(stream, format, pdfFileName);
            }
            catch
		    {
			    throw;
		    }
		    finally
		    {
			    stream?.Close();
		    }
	    }

		/// <summary>
		/// Exports form data to a stream, in the specified format.
		/// </summary>
		/// <param name="stream">The stream to write form data to.</param>
		/// <param name="format">The format in which to write the form data.</param>
		/// <param name="pdfFileName">A string representation of the path to the PDF file being exported from.</param>
	    public void ExportData(Stream stream, PdfFormDataFormat format, string pdfFileName)
	    {
		    if (format == PdfFormDataFormat.FDF)
		    {
			    this.CreateFDF(stream, pdfFileName);
            }

            if (format == PdfFormDataFormat.XFDF)
            {
		        this.CreateXFDF(stream, pdfFileName);
            }

            if (format == PdfFormDataFormat.XML)
            {
                this.CreateXML(stream);
            }
        }

	    /// <summary>
	    /// Writes an FDF file: a "%FDF-1.2" header, then a single object numbered 1 whose /FDF
	    /// dictionary holds /F (the given PDF file name), /ID and /Fields, then a trailer whose
	    /// /Root points to object 1.
	    /// </summary>
	    private void CreateFDF(Stream stream, string pdfFileName)
		{
			var context = new SaveContext(1, stream, new PassThroughSecurityHandler(), false);
			context.Offsets = new long[2];
			
			PdfTokenWriter.WriteText(stream, "%FDF-1.2\n");

			Core.Cos.PdfCosDictionaryContainer d = new Core.Cos.PdfCosDictionaryContainer();
			d.AssignNumberOnce(context, 1L);

			Core.Cos.PdfCosDictionary catDictionary = new Core.Cos.PdfCosDictionary();
			catDictionary[Core.PdfNames.F] = new Core.Cos.PdfCosString(pdfFileName);

			Core.Cos.PdfCosArray id = new Core.Cos.PdfCosArray();
			var idStr = new Core.Cos.PdfCosRawString(PdfValueConverter.ToHexString(m_document.ID));
			id.Add(idStr);
			// The same hex ID string is used for both entries of the /ID array.
			id.Add(idStr);
			catDictionary[Core.PdfNames.ID] = id;

			var catFields = new Core.Cos.PdfCosArray();
			catDictionary[Core.PdfNames.Fields] = catFields;
            var fields = this.m_acroFormCosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray;
            if (fields != null)
            {
	            for (int index = 0; index < fields.Length; index++)
	            {
		            var field = fields[index] as Core.Cos.PdfCosDictionary;
		            BuildFDFField(catFields, field);
	            }
            }

            d[Core.PdfNames.FDF] = catDictionary;
			d.Save(context, 1L);
			PdfTokenWriter.WriteText(stream, "trailer\n<</Root 1 0 R>>\n");
			stream.Flush();
        }

	    /// <summary>
	    /// Copies /T, /V and any /Kids subtree into a new dictionary. Nodes without /T are skipped
	    /// together with all their kids, so unnamed entries, such as bare widget dictionaries,
	    /// leave no trace in the FDF output.
	    /// </summary>
	    private void BuildFDFField(Core.Cos.PdfCosArray catalogFields, Core.Cos.PdfCosDictionary field)
	    {
		    var partName = field[Core.PdfNames.T];
		    if (partName != null)
		    {
			    var newField = new Core.Cos.PdfCosDictionary();
			    newField[Core.PdfNames.T] = partName;

			    var kids = field[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
			    if (kids != null)
			    {
				    var newKids = new Core.Cos.PdfCosArray();
				    // The new /Kids array is attached even if none of the children end up copied,
				    // so it can stay empty.
				    newField[Core.PdfNames.Kids] = newKids;
				    for (int i = 0; i < kids.Length; i++)
					{
					    var child = kids[i] as Core.Cos.PdfCosDictionary;
					    BuildFDFField(newKids, child);
				    }
			    }

                if (field[Core.PdfNames.V] != null)
                {
                    newField[Core.PdfNames.V] = field[Core.PdfNames.V];
                }

                catalogFields.Add(newField);
			}
	    }

	    /// <summary>
	    /// Writes XFDF: an xfdf root in the XFDF namespace, an f element whose href is the PDF file
	    /// name, an ids element, and a fields element built from the /Fields tree.
	    /// </summary>
	    private void CreateXFDF(Stream stream, string pdfFileName)
		{
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Encoding = System.Text.Encoding.UTF8
			};

			XmlWriter writer = XmlWriter.Create(stream, settings);
			writer.WriteStartDocument();
			writer.WriteStartElement("", "xfdf", "http://ns.adobe.com/xfdf/");
			writer.WriteAttributeString("xmlns", "http://ns.adobe.com/xfdf/");
			writer.WriteStartElement("f");
			writer.WriteAttributeString("href", pdfFileName);
			writer.WriteEndElement();
			writer.WriteStartElement("ids");
			
			var originalIDString = PdfValueConverter.ToHexString(m_document.ID);
			// Drops the first and last character of the hex ID, and the same inner text goes into
			// both the original and modified attributes.
			originalIDString = originalIDString.Substring(1, originalIDString.Length - 2);

			writer.WriteAttributeString("original", originalIDString);
			writer.WriteAttributeString("modified", originalIDString);
			writer.WriteEndElement();

            writer.WriteStartElement("fields");
			var fields = this.CosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray;
			if (fields != null)
			{
				for (int index = 0; index < fields.Length; index++)
				{
					var field = fields[index] as Core.Cos.PdfCosDictionary;
					BuildXFDFField(writer, field);
				}
			}
			writer.WriteEndElement();

            writer.WriteEndElement();
            writer.Flush();
		}

		/// <summary>
		/// Writes one field element. Unlike the FDF and XML paths, an unnamed node is written when
		/// it has /Kids, with an empty name attribute, while an unnamed node without kids is
		/// skipped.
		/// </summary>
		private void BuildXFDFField(XmlWriter writer, Core.Cos.PdfCosDictionary field)
		{
			var name = field.FetchText("/T");
			var val = field.FetchText("/V");
			var values = field[Core.PdfNames.V] as Core.Cos.PdfCosArray;
			var kids = field[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;
			if (name != "" || kids != null)
			{
				writer.WriteStartElement("field");
                writer.WriteAttributeString("name", name);

				if (kids != null)
				{
					for (int i = 0; i < kids.Length; i++)
					{
						var child = kids[i] as Core.Cos.PdfCosDictionary;
						BuildXFDFField(writer, child);
					}
				}

				// An array /V gives one value element per entry; a non-empty scalar /V gives a
				// single value element.
				if (values != null)
				{
					for (int i = 0; i < values.Length; i++)
					{
						writer.WriteStartElement("value");
						writer.WriteString(values[i].ToString());
						writer.WriteEndElement();
					}
				}
				else if (val != "")
				{
					writer.WriteStartElement("value");
					// A value starting with "/" is a PDF name, such as a check box state: "/Yes"
					// loses its slash to "Yes" and is then run through UnescapeName.
					if (val.StartsWith("/"))
					{
						val = val.Substring(1);
						val = PdfSyntaxHelper.UnescapeName(val);
					}

					writer.WriteString(val);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

        /// <summary>
        /// Writes a "fields" root with one nested element per named field, the layout that
        /// ProcessXMLValues reads back.
        /// </summary>
        private void CreateXML(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
	            Encoding = System.Text.Encoding.UTF8
            };

            XmlWriter writer = XmlWriter.Create(stream, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("fields");
			var fields = this.CosDictionary[Core.PdfNames.Fields] as Core.Cos.PdfCosArray;
			if (fields != null)
            {
	            for (int index = 0; index < fields.Length; index++)
	            {
		            var field = fields[index] as Core.Cos.PdfCosDictionary;
		            BuildXMLField(writer, field);
	            }
            }
            writer.WriteEndElement();

            writer.Flush();
        }

        /// <summary>
        /// Writes a named field as an element named after its /T. Unnamed nodes are skipped along
        /// with their kids. An array /V becomes value child elements, and a scalar /V is written as
        /// the element's text.
        /// </summary>
        private void BuildXMLField(XmlWriter writer, Core.Cos.PdfCosDictionary field)
        {
	        var name = field.FetchText("/T");
            var val = field.FetchText("/V");

            var values = field[Core.PdfNames.V] as Core.Cos.PdfCosArray;
            var kids = field[Core.PdfNames.Kids] as Core.Cos.PdfCosArray;

            if (name != "")
            {
                // Names that start with a digit or fail the NCName check cannot be element names,
                // so they become a "field" element with an xfdf:original attribute that
                // LoadXMLValues reads back.
                if (char.IsDigit(name[0]) || !IsXmlNCName(name))
                {
                    writer.WriteStartElement("field");
                    writer.WriteAttributeString("xfdf", "original", "http://ns.adobe.com/xfdf/", name);
                }
                else
                {
                    writer.WriteStartElement(name);
                }

                if (kids != null)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        var child = kids[i] as Core.Cos.PdfCosDictionary;
                        BuildXMLField(writer, child);
                    }
                }

                if (values != null)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        writer.WriteStartElement("value");
                        writer.WriteString(values[i].ToString());
                        writer.WriteEndElement();
                    }
                }
                else if (val != "")
                {
                    if (val.StartsWith("/"))
                    {
	                    val = val.Substring(1);
	                    val = PdfSyntaxHelper.UnescapeName(val);
                    }

                    writer.WriteString(val);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when XmlConvert rejects the name.
        /// </summary>
        private static bool IsXmlNCName(string name)
        {
            try
            {
                XmlConvert.VerifyNCName(name);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

  	    /// <summary>
		/// Flattens all fields in the document. Field values and content are maintained in the document but not available for interaction. Form widget objects are no longer available after flattening the document.
		/// </summary>  
	    public void FlattenFields()
	    {
		    var structureElement = false;
		    for (int i = 0; i < m_document.Pages.Count; i++)
		    {
			    m_document.Pages[i].FlattenFields(structureElement);
		    }

		    this.ClearForm();
        }

		/// <summary>
		/// Flattens the specified field.
		/// </summary>
		/// <param name="field">The field to flatten.</param>
	    public void FlattenField(PdfField field)
        {
	        this.FlattenField(field, null);
        }

		/// <summary>
		/// Flattens the specified field retaining structure elements.
		/// </summary>
		/// <param name="field">The field to flatten.</param>
		/// <param name="structureElement">Structure element for the field.</param>
	    public void FlattenField(PdfField field, LogicalStructure.PdfStructureElement structureElement)
	    {
		    for (int i = field.Widgets.Count - 1; i >= 0; i--)
		    {
			    field.Widgets[i].Flatten(structureElement);
		    }
		}
	}
}
