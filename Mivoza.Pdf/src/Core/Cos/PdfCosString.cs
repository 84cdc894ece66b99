/*
 * Holds a PDF string object either as text or as raw bytes. On save, the raw bytes take precedence
 * over the encoded text when they are present. The chosen bytes pass through the save's security
 * handler and are then written as a parenthesised literal with backslash escapes. Setting Value
 * discards any raw bytes and marks the object modified, while comparison looks only at the text.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents PDF text string object.
    /// </summary>
    public class PdfCosString : PdfCosObject
    {
        #region Members

        private string stringValue;
        /// <summary>
        /// When non-null, these bytes replace the encoded stringValue on save.
        /// </summary>
        private byte[] binaryValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosString class with unspecified value.
        /// </summary>
        public PdfCosString()
        {
            ObjectType = PdfCosObjectType.String;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosString class with the specified value.
        /// </summary>
        /// <param name="value">New string value.</param>
        public PdfCosString(string value)
            : this()
        {
            stringValue = value;
        }

        #endregion

        #region Internal constructors

        internal PdfCosString(byte[] data)
            : this()
        {
            binaryValue = data;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        public string Value
        {
            get
            {
                return stringValue;
            }
            set
            {
                stringValue = value;
                // Clearing the bytes makes the new text the content that gets saved; otherwise an
                // earlier binaryValue would still be written instead.
                binaryValue = null;
                MarkModified();
            }
        }

        /// <summary>
        /// Gets binary value. For internal using only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] BinaryValue
        {
            get
            {
                return binaryValue;
            }
            internal set
            {
                // Unlike the Value setter, this setter does not call MarkModified and leaves
                // stringValue as it was.
                binaryValue = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a string that represents the current string value.
        /// </summary>
        /// <returns>A string that represents the current string value.</returns>
        public override string ToString()
        {
            // A string created from bytes alone has no text, so this returns null for it.
            return stringValue;
        }
        #endregion


        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            // The text is encoded even when binaryValue is set and then discards that result.
            var maxCleanList = PdfValueConverter.EncodeTextString(stringValue);
            if (binaryValue != null)
            {
                maxCleanList = binaryValue;
            }

            // The value is null only when neither text nor bytes produced anything; in that case
            // the output is an empty literal "()".
            if (maxCleanList != null)
            {
                // The object number is narrowed to int and passed with a zero second argument,
                // matching the call the stream save makes.
                maxCleanList = saveContext.SecurityHandler.EncryptString(maxCleanList, (int)objectNumber, 0);
            }

            WriteLiteral(saveContext.Output, maxCleanList);
        }

        internal void WriteLiteral(Stream stream, byte[] data)
        {
            // The five control characters CR, LF, tab, backspace and form feed become letter
            // escapes, and backslash and both parentheses get a preceding backslash. Every other
            // byte, non-ASCII included, is copied unchanged. For example, the bytes a, ( and LF
            // are written as (a\(\n).
            stream.WriteByte((byte)'(');

            if (data != null)
            {
                for (int j = 0; j < data.Length; j++)
                {
                    if (data[j] == (byte)'\r')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'r');
                    }
                    else if (data[j] == (byte)'\n')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'n');
                    }
                    else if (data[j] == (byte)'\t')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'t');
                    }
                    else if (data[j] == (byte)'\b')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'b');
                    }
                    else if (data[j] == (byte)'\f')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'f');
                    }
                    else if (data[j] == (byte)'\\')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'\\');
                    }
                    else if (data[j] == (byte)'(')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)'(');
                    }
                    else if (data[j] == (byte)')')
                    {
                        stream.WriteByte((byte)'\\');
                        stream.WriteByte((byte)')');
                    }
                    else
                    {
                        stream.WriteByte(data[j]);
                    }
                }
            }

            stream.WriteByte((byte)')');
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            var objectToMatchString = objectToMatch as PdfCosString;
            if (objectToMatchString == null)
            {
                return (false);
            }
            // Strings built only from bytes have a null Value, so any two of them compare equal
            // whatever their bytes.
            return (objectToMatchString.Value == Value);
        }

        internal override PdfCosObject Clone()
        {
            // The copy takes the text and the binary content.
            var copy = new PdfCosString(stringValue);
            // The byte array is cloned, so later edits to the copy's bytes do not reach the
            // original.
            copy.binaryValue = binaryValue == null ? null : (byte[])binaryValue.Clone();
            return (copy);
        }
    }
}
