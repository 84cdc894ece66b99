/*
 * Holds the state every form field shares: its COS dictionary, a merged dictionary, its widgets,
 * the owning form and four JavaScript additional actions. Assigning FieldDictionary derives the
 * dotted name from /T entries up the /Parent chain and caches actions from /AA; the action setters
 * write back into /AA. ReadOnly, Required and Export rewrite single /Ff bits through Flags.
 * CreateWidgets builds one widget from a field that is itself a widget, or one per /Kids
 * dictionary, choosing the class from Type. ImportFdf, ImportXfdf and ImportXmlValues apply
 * imported data, and subclasses extend them.
 */
#region Usings
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
#endregion
namespace Mivoza.Pdf.Forms
{
  public class PdfField
  {
    /// <summary>
    /// name holds the dotted name derived by the FieldDictionary setter or assigned by Name and the
    /// internal constructors.
    /// </summary>
    protected string name;
    private PdfFieldWidgetCollection widgets;
    private PdfForm form;
    /// <summary>
    /// dictionary is the field's own dictionary; mergedDictionary is set from
    /// FormFieldHelper.ExpandDottedName and is only stored here.
    /// </summary>
    private PdfCosDictionary mergedDictionary, dictionary;
    /// <summary>
    /// updateInProgress is only stored and exposed through UpdateInProgress; nothing in this class
    /// reads it.
    /// </summary>
    protected bool updateInProgress;
    private PdfFieldType fieldType;
    protected object value;
    protected object defaultValue;
    /// <summary>
    /// Cached action wrappers, filled by LoadActions and by the action setters, which also write
    /// /AA.
    /// </summary>
    private PdfJavaScriptAction keyPressAction;
    private PdfJavaScriptAction formatAction;
    private PdfJavaScriptAction validateAction;
    private PdfJavaScriptAction calculateAction;

    internal PdfField(string name)
    {
      this.name = name;
      widgets = new PdfFieldWidgetCollection(this);
      fieldType = PdfFieldType.Unknown;
      // A container stands in until a subclass assigns FieldDictionary; the name is not validated
      // by this constructor.
      dictionary = new PdfCosDictionaryContainer();
    }

    internal PdfCosDictionary FieldDictionary
    {
      get
      {
        return dictionary;
      }
      set
      {
        dictionary = value;
        // Builds the dotted name by walking up /Parent and prefixing each /T: own /T city, parent
        // /T address and a grandparent without /T give address.city.
        string s = "";
        PdfCosDictionary dic = dictionary;
        bool first = true;
        while (true)
        {
          string t = dic.GetString("/T", "");
          // The own /T is taken even when empty; the walk stops at the first ancestor with an
          // empty /T, at a missing parent, or at a dictionary that names itself as its parent.
          if (t == "" && !first) break;
          if (s != "") s = t + "." + s;
          else s = t;
          first = false;
          PdfCosDictionary parent = dic[PdfNames.Parent] as PdfCosDictionary;
          if (parent == null || parent == dic) break;
          dic = parent;
        }
        name = s;
        // Actions are reloaded from the new dictionary; entries missing from /AA leave earlier
        // cached actions in place.
        LoadActions();
      }
    }

    internal PdfCosDictionary MergedDictionary
    {
      get
      {
        return mergedDictionary;
      }
      set
      {
        mergedDictionary = value;
      }
    }

    internal List<PdfCosDictionary> AncestorChain
    {
      get
      {
        // Lists ancestors from the topmost down to the field's own dictionary, which is always
        // last; the walk stops at the first parent carrying a /Fields array and excludes it.
        // Field, parent P and grandparent R with /Fields give [P, field].
        List<PdfCosDictionary> result = new List<PdfCosDictionary>();
        result.Add(dictionary);
        PdfCosDictionary dic = dictionary;
        while (true)
        {
          PdfCosDictionary parent = dic[PdfNames.Parent] as PdfCosDictionary;
          if (parent == null) break;
          dic = parent;
          if (dic[PdfNames.Fields] is PdfCosArray) break;
          result.Insert(0, dic);
        }
        return result;
      }
    }

    internal int Flags
    {
      // A missing /Ff reads as 0, so every bit reads clear; the setter writes the whole integer
      // back, so the bit properties read, modify and write through it.
      get { return dictionary.GetInt("/Ff", 0); }
      set { dictionary[PdfNames.Ff] = new PdfCosNumber((double)value); }
    }

    internal bool UpdateInProgress
    {
      get
      {
        return updateInProgress;
      }
      set
      {
        updateInProgress = value;
      }
    }
    #region Public Properties
    public PdfCosDictionary CosDictionary
    {
      get
      {
        return dictionary;
      }
    }

    public PdfForm Form
    {
      get { return form; }
      internal set { form = value; }
    }

    public PdfFieldWidgetCollection Widgets
    {
      get { return widgets; }
    }

    public PdfFieldType Type
    {
      get { return fieldType; }
      internal set { fieldType = value; }
    }

    public string Name
    {
      get { return name; }
      set
      {
        // Validation comes first, so an invalid name throws before the form or the dictionary is
        // touched.
        ValidateName(value);

        // notify form that name is changing
        if (Form != null)
        {
          // When the form already finds a field under the new name, this field is also removed
          // directly from the form's field list and from every page's list before RemoveField.
          if (Form.Fields[value] != null)
          {
            Form.Fields.RemoveDirect(this);
            for (int i = 0; i < Form.Document.Pages.Count; i++)
            {
              Form.Document.Pages[i].Fields.RemoveDirect(this);
            }
          }
          // Unregistering happens while /T and name still hold the old name; the new /T and merged
          // dictionary are built before AddField registers the field under value.
          Form.RemoveField(this);
        }

        FieldDictionary[PdfNames.T] = new PdfCosString(value);
        mergedDictionary = FormFieldHelper.ExpandDottedName(dictionary);

        // notify form that name was changed
        if (Form != null)
        {
          Form.AddField(this, value);
        }

        // name changes last; AddField has already received the new name as its argument.
        name = value;
      }
    }

    public object Value
    {
      get { return GetFieldValue(); }
      set { SetFieldValue(value); }
    }

    public object DefaultValue
    {
      get { return GetFieldDefaultValue(); }
      set { SetFieldDefaultValue(value); }
    }

    public virtual string AlternateName
    {
      get
      {
        return dictionary.GetString("/TU", null);
      }
      set
      {
        // Writes only when the value differs; null assigns null to /TU, and MappingName does the
        // same for /TM.
        if (value != AlternateName)
        {
          if (value != null)
          {
            dictionary[PdfNames.TU] = new PdfCosString(value);
          }
          else
          {
            dictionary[PdfNames.TU] = null;
          }
        }
      }
    }

    public string MappingName
    {
      get
      {
        return dictionary.GetString("/TM", null);
      }
      set
      {
        if (value != MappingName)
        {
          if (value != null)
          {
            dictionary[PdfNames.TM] = new PdfCosString(value);
          }
          else
          {
            dictionary[PdfNames.TM] = null;
          }
        }
      }
    }

    public bool ReadOnly
    {
      // ReadOnly, Required and Export each change one /Ff bit and keep the rest; Export is
      // inverted, true while DoNotExport is clear.
      get { return (this.Flags & FieldFlags.ReadOnly) == FieldFlags.ReadOnly; }
      set
      {
        int ff = this.Flags;
        if (value)
        {
          ff = ff | FieldFlags.ReadOnly;
        }
        else
        {
          ff = ff & ~FieldFlags.ReadOnly;
        }
        this.Flags = ff;
      }
    }

    public bool Required
    {
      get { return (this.Flags & FieldFlags.Required) == FieldFlags.Required; }
      set
      {
        int ff = this.Flags;
        if (value)
        {
          ff = ff | FieldFlags.Required;
        }
        else
        {
          ff = ff & ~FieldFlags.Required;
        }
        this.Flags = ff;
      }
    }

    public bool Export
    {
      get { return !((this.Flags & FieldFlags.DoNotExport) == FieldFlags.DoNotExport); }
      set
      {
        int ff = this.Flags;
        if (value)
        {
          ff = ff & ~FieldFlags.DoNotExport;
        }
        else
        {
          ff = ff | FieldFlags.DoNotExport;
        }
        this.Flags = ff;
      }
    }

    public PdfJavaScriptAction KeyPressAction
    {
      get
      {
        return keyPressAction;
      }
      set
      {
        keyPressAction = value;
        // SetAdditionalAction stores the action under /K in /AA, or drops that key when value is
        // null; the other three action setters use /F, /V and /C.
        SetAdditionalAction("/K", keyPressAction);
      }
    }
    public PdfJavaScriptAction FormatAction
    {
      get
      {
        return formatAction;
      }
      set
      {
        formatAction = value;
        SetAdditionalAction("/F", formatAction);
      }
    }
    public PdfJavaScriptAction ValidateAction
    {
      get
      {
        return validateAction;
      }
      set
      {
        validateAction = value;
        SetAdditionalAction("/V", validateAction);
      }
    }

    public PdfJavaScriptAction CalculateAction
    {
      get
      {
        return calculateAction;
      }
      set
      {
        calculateAction = value;
        SetAdditionalAction("/C", calculateAction);
      }
    }
    #endregion

    #region Protected Methods

    protected virtual object GetFieldValue()
    {
      // Reads /V as a string, empty when absent; subclasses override this for other value kinds.
      return dictionary.GetString("/V", "");
    }

    protected virtual void SetFieldValue(object value)
    {
      if (value != Value)
      {
        // Any value is stored as its ToString text, and null as the empty string.
        string strValue = value != null ? value.ToString() : "";
        dictionary[PdfNames.V] = new PdfCosString(strValue);
      }
    }

    protected virtual object GetFieldDefaultValue()
    {
      return dictionary.GetString("/DV", "");
    }

    protected virtual void SetFieldDefaultValue(object value)
    {
      if (value != DefaultValue)
      {
        string strValue = value != null ? value.ToString() : "";
        dictionary[PdfNames.DV] = new PdfCosString(strValue);
      }
    }


    /// <summary>
    /// Derive classes may redefine this method to change appearance creation logic.
    /// Default implementation is empty.
    /// </summary>
    protected internal virtual void CreateAppearance()
    {
      // empty
    }

    #endregion

    #region Internal Methods

    internal void SeparateWidget()
    {
      // check if is widget annotation
      if (dictionary.GetString("/Subtype", "") == "/Widget")
      {
        // find insertion index
        int index = -1;
        // The widget's position in its page's annotation list is taken before its dictionary is
        // swapped; a widget with no page or no annotations leaves index at -1, and the page array
        // is then left alone.
        if (widgets[0].Page != null)
        {
          if (widgets[0].Page.Annotations != null)
          {
            index = widgets[0].Page.Annotations.IndexOf(widgets[0]);
          }
        }

        // When GetWidget returns a dictionary, the widget takes it and the page's /Annots entry at
        // the same index is replaced, so the page refers to the new widget dictionary.
        PdfCosDictionary merged = FormFieldHelper.GetWidget(dictionary);
        if (merged != null)
        {
          widgets[0].AnnotationDictionary = merged;
          if (index != -1)
          {
            (widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray)[index] = merged;
          }
        }
      }
    }

    internal void ValidateName(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        // Both null and empty throw ArgumentNullException.
        throw new ArgumentNullException("name", "Name cannot be null or empty.");
      }
      // Every dot-separated part needs a non-space character: a.b passes, while a..b, a. .b and .a
      // throw ArgumentException.
      string[] parts = name.Split('.');
      foreach (string p in parts)
      {
        if (p.Trim() == "")
        {
          throw new ArgumentException("Invalid field name \"" + name + "\". Empty string is not allowed between dots (.)", "name");
        }
      }
    }

    internal void CreateWidgets()
    {
      PdfFieldWidget widget;
      // check is widget
      if (dictionary.GetString("/Subtype", "") == "/Widget")
      {
        // create widget
        widget = CreateWidget(dictionary);
        // Widgets are appended; the collection is not cleared first.
        widgets.Add(widget);
      }
      else
      {
        // create widgets one by one
        PdfCosArray kidsDic = dictionary[PdfNames.Kids] as PdfCosArray;
        if (kidsDic != null)
        {
          for (int i = 0; i < kidsDic.Length; i++)
          {
            PdfCosDictionary kidRef = kidsDic[i] as PdfCosDictionary;
            if (kidRef != null)
            {
              widget = CreateWidget(kidRef);
              widgets.Add(widget);
            }
          }
        }
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Widget class follows the field type. Any type not listed returns null, so Type must be set
    /// before CreateWidgets runs.
    /// </summary>
    private PdfFieldWidget CreateWidget(PdfCosDictionary widgetDictionary)
    {
      PdfFieldWidget widget = null;
      switch (fieldType)
      {
        case PdfFieldType.TextBox:
          widget = new PdfTextBoxWidget(widgetDictionary);
          break;
        case PdfFieldType.PushButton:
          widget = new PdfPushButtonWidget(widgetDictionary);
          break;
        case PdfFieldType.CheckBox:
          widget = new PdfCheckBoxWidget(widgetDictionary);
          break;
        case PdfFieldType.RadioButton:
          widget = new PdfRadioButtonWidget(widgetDictionary);
          break;
        case PdfFieldType.ComboBox:
          widget = new PdfComboBoxWidget(widgetDictionary);
          break;
        case PdfFieldType.ListBox:
          widget = new PdfListBoxWidget(widgetDictionary);
          break;
        case PdfFieldType.Signature:
          widget = new PdfSignatureWidget(widgetDictionary);
          break;
        case PdfFieldType.Unknown:
          widget = new PdfFieldWidget(widgetDictionary);
          break;
      }
      return widget;
    }

    private void LoadActions()
    {
      // Only /C, /F, /V and /K entries that are dictionaries get wrapped; the other cached actions
      // keep their values.
      PdfCosDictionary aa = this.FieldDictionary[PdfNames.AA] as PdfCosDictionary;
      if (aa != null)
      {
        PdfCosDictionary c = aa[PdfNames.C] as PdfCosDictionary;
        if (c != null)
        {
          calculateAction = new PdfJavaScriptAction(c);
        }
        PdfCosDictionary f = aa[PdfNames.F] as PdfCosDictionary;
        if (f != null)
        {
          formatAction = new PdfJavaScriptAction(f);
        }
        PdfCosDictionary v = aa[PdfNames.V] as PdfCosDictionary;
        if (v != null)
        {
          validateAction = new PdfJavaScriptAction(v);
        }
        PdfCosDictionary k = aa[PdfNames.K] as PdfCosDictionary;
        if (k != null)
        {
          keyPressAction = new PdfJavaScriptAction(k);
        }
      }
    }

    private void SetAdditionalAction(string key, PdfAction action)
    {
      // A non-null action creates /AA when missing and stores the action's COS dictionary under
      // key.
      if (action != null)
      {
        PdfCosDictionary aa = FieldDictionary[PdfNames.AA] as PdfCosDictionary;
        if (aa == null)
        {
          aa = new PdfCosDictionary();
          FieldDictionary[PdfNames.AA] = aa;
        }
        aa[key] = action.CosAction;
      }
      else
      {
        PdfCosDictionary aa = FieldDictionary[PdfNames.AA] as PdfCosDictionary;
        if (aa != null)
        {
          // Null assigns null to the key, and once /AA counts no entries it is set to null too, so
          // no empty /AA remains.
          aa[key] = null;
          if (aa.Count == 0)
          {
            FieldDictionary[PdfNames.AA] = null;
          }
        }
      }
    }
    #endregion

    internal virtual void ImportFdf(FdfField resolver)
    {
      // A full FieldFlags mask rewrites all three bits: a mask with only Required gives ReadOnly
      // false, Required true and Export true.
      if (resolver.FieldFlags != long.MaxValue)
      {
        ReadOnly = (resolver.FieldFlags & FieldFlags.ReadOnly) == FieldFlags.ReadOnly;
        Required = (resolver.FieldFlags & FieldFlags.Required) == FieldFlags.Required;
        Export = !((resolver.FieldFlags & FieldFlags.DoNotExport) == FieldFlags.DoNotExport);
      }
      else
      {
        // The set and clear flag sets change only the bits they carry.
        if (resolver.SetFieldFlags != long.MaxValue)
        {
          if ((resolver.SetFieldFlags & FieldFlags.ReadOnly) == FieldFlags.ReadOnly) ReadOnly = true;
          if ((resolver.SetFieldFlags & FieldFlags.Required) == FieldFlags.Required) Required = true;
          if ((resolver.SetFieldFlags & FieldFlags.DoNotExport) == FieldFlags.DoNotExport) Export = false;
        }

        if (resolver.ClearFieldFlags != long.MaxValue)
        {
          if ((resolver.ClearFieldFlags & FieldFlags.ReadOnly) == FieldFlags.ReadOnly) ReadOnly = false;
          if ((resolver.ClearFieldFlags & FieldFlags.Required) == FieldFlags.Required) Required = false;
          if ((resolver.ClearFieldFlags & FieldFlags.DoNotExport) == FieldFlags.DoNotExport) Export = true;
        }
      }
    }

    internal virtual void ImportXfdf(XfdfField provider)
    {
      // Assigns through Value, so the subclass's SetFieldValue decides how it is stored.
      Value = provider.Value;
    }

    internal virtual void ImportXmlValues(string[] values)
    {
      // Only the first element is used; an empty array throws IndexOutOfRangeException.
      Value = values[0];
    }
  }
}
