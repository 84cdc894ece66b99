/*
 * Pairs a display name with an export value for one choice option. A null name becomes empty. The
 * constructor rejects only a null value, while the Value setter also rejects an empty one.
 */
using System;

namespace Mivoza.Pdf.Forms;

public class PdfListItem
{
    private string name;
    private string value;

    public PdfListItem(string name, string value)
    {
        if (value == null)
            throw new ArgumentNullException("Value cannot be null.");

        this.name = name ?? "";
        this.value = value;
    }

    internal static PdfListItem Create(string name, string value)
    {
        return new PdfListItem(name, value);
    }

    public string Name
    {
        get { return name; }
        set { name = value ?? ""; }
    }

    public string Value
    {
        get { return this.value; }
        set
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException("Value", "Value cannot be null or empty.");

            this.value = value;
        }
    }
}
