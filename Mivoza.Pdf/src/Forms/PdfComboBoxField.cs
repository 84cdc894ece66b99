/*
 * Defines a choice field whose /Ff carries the Combo flag. The public constructor builds a new
 * field whose one dictionary serves as both the field and its widget annotation, creates that one
 * widget, and gives it Helvetica 10 in black. The internal constructor wraps a dictionary read
 * from a document and lets the FieldDictionary setter derive the name unless assignName overrides
 * it. Editable and EnableSpellCheck read and rewrite single /Ff bits through Flags, and ImportFdf
 * applies FDF flag data after the base field's handling.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
  public class PdfComboBoxField : PdfListField
  {
    public PdfComboBoxField(string name)
      : base(name)
    {
      ValidateName(name);
      // Type must be set before CreateWidgets, because CreateWidget picks the widget class from
      // it.
      Type = PdfFieldType.ComboBox;

      FieldDictionary[PdfNames.FT] = PdfNames.Ch;
      FieldDictionary[PdfNames.Ff] = new PdfCosNumber(FieldFlags.Combo);

      // init merge dictionary
      FieldDictionary[PdfNames.Type] = PdfNames.Annot;
      FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
      FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
      FieldDictionary[PdfNames.F] = new PdfCosNumber((double)Annotations.PdfAnnotationFlags.Print);
      FieldDictionary[PdfNames.T] = new PdfCosString(name);
      FieldDictionary[PdfNames.Opt] = new PdfCosArray();
      // The border style dictionary uses style /S (solid) with width 1.
      PdfCosDictionary border = new PdfCosDictionary();
      border[PdfNames.S] = PdfNames.S;
      border[PdfNames.W] = new PdfCosNumber(1);
      FieldDictionary[PdfNames.BS] = border;
      // Assigning through the indexer never runs the FieldDictionary setter, so name keeps the
      // constructor argument instead of one derived from a /Parent chain.
      MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
     

      // Must follow the /Subtype Widget entry; CreateWidgets then creates exactly one widget from
      // this dictionary, which makes Widgets[0] valid below.
      CreateWidgets();

      // set default values
      Widgets[0].Font= new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
      Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);

    }

    internal PdfComboBoxField(string name, PdfCosDictionary dictionary, bool assignName)
      : base(name)
    {
      Type = PdfFieldType.ComboBox;

      // A loaded field without an /Opt array gets an empty one, written back into its own
      // dictionary, so later code can rely on /Opt being an array.
      PdfCosArray options = dictionary[PdfNames.Opt] as PdfCosArray;
      if (options == null)
      {
        options = new PdfCosArray();
        dictionary[PdfNames.Opt] = options;
      }
      // The setter rebuilds name from the /T entries up the /Parent chain and loads the /AA
      // actions.
      FieldDictionary = dictionary;
      // Only with assignName does the given name replace the derived one and MergedDictionary get
      // set; otherwise this constructor leaves MergedDictionary unassigned.
      if (assignName)
      {
        this.name = name;
        MergedDictionary = FormFieldHelper.ExpandDottedName(FieldDictionary);
      }

      CreateWidgets();
      PopulateField();
    }

    public bool Editable
    {
      get 
      {
        return (Flags & FieldFlags.Edit) == FieldFlags.Edit;
      }
      set
      {
        // Read-modify-write on /Ff keeps the other bits; edit then mirrors the bit just stored.
        int ff = Flags;
        if(value)
        {
          ff = ff | FieldFlags.Edit;
        }
        else
        {
          ff = ff & ~FieldFlags.Edit;
        }
        Flags = ff;
        edit = Editable;
      }
    }

    public bool EnableSpellCheck
    {
      get
      {
        // Inverted flag: spell checking counts as on while DoNotSpellCheck is clear, including
        // when /Ff is absent and reads as 0.
        return !((Flags & FieldFlags.DoNotSpellCheck) == FieldFlags.DoNotSpellCheck);
      }
      set
      {
        int ff = Flags;
        if (value)
        {
          ff = ff & ~FieldFlags.DoNotSpellCheck;
        }
        else
        {
          ff = ff | FieldFlags.DoNotSpellCheck;
        }
        Flags = ff;
      }
    }

    internal override void ImportFdf(FdfField resolver)
    {
      // The read-only bit is off only while AttachProject is assigned, then set back to its prior
      // state before the flag import below, which may change it again.
      bool tempReadOnly = ReadOnly;
      ReadOnly = false;

      AttachProject = resolver.Value;

      ReadOnly = tempReadOnly;

      // The base call handles ReadOnly, Required and Export; the combo bits follow.
      base.ImportFdf(resolver);

      // long.MaxValue marks an unused mask. FieldFlags takes priority; otherwise SetFieldFlags
      // sets and ClearFieldFlags clears only the bits each carries.
      if (resolver.FieldFlags != long.MaxValue)
      {
        // A full mask rewrites all four bits: a mask holding only Edit gives Editable true, Sort
        // false, spell check on and CommitOnSelectionChange false.
        Editable = (resolver.FieldFlags & FieldFlags.Edit) == FieldFlags.Edit;
        Sort = (resolver.FieldFlags & FieldFlags.Sort) == FieldFlags.Sort;
        EnableSpellCheck = !((resolver.FieldFlags & FieldFlags.DoNotSpellCheck) == FieldFlags.DoNotSpellCheck);
        CommitOnSelectionChange = (resolver.FieldFlags & FieldFlags.CommitOnSelChange) == FieldFlags.CommitOnSelChange;
      }
      else
      {
        if (resolver.SetFieldFlags != long.MaxValue)
        {
          if ((resolver.SetFieldFlags & FieldFlags.Edit) == FieldFlags.Edit) Editable = true;
          if ((resolver.SetFieldFlags & FieldFlags.Sort) == FieldFlags.Sort) Sort = true;
          if ((resolver.SetFieldFlags & FieldFlags.DoNotSpellCheck) == FieldFlags.DoNotSpellCheck) EnableSpellCheck = false;
          if ((resolver.SetFieldFlags & FieldFlags.CommitOnSelChange) == FieldFlags.CommitOnSelChange) CommitOnSelectionChange = true;
        }
        // Clear runs after set, so a bit present in both masks ends up cleared.
        if (resolver.ClearFieldFlags != long.MaxValue)
        {
          if ((resolver.ClearFieldFlags & FieldFlags.Edit) == FieldFlags.Edit) Editable = false;
          if ((resolver.ClearFieldFlags & FieldFlags.Sort) == FieldFlags.Sort) Sort = false;
          if ((resolver.ClearFieldFlags & FieldFlags.DoNotSpellCheck) == FieldFlags.DoNotSpellCheck) EnableSpellCheck = true;
          if ((resolver.ClearFieldFlags & FieldFlags.CommitOnSelChange) == FieldFlags.CommitOnSelChange) CommitOnSelectionChange = false;
        }
      }
    }
  }
}
