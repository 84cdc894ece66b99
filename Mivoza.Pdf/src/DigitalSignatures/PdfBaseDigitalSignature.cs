using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Defines PdfBaseDigitalSignature class.
    /// </summary>
    public abstract class PdfBaseDigitalSignature
    {
        /// <summary>
        /// Every signature property reads or writes this dictionary, so it has to be set before any
        /// of them is used.
        /// </summary>
        private PdfSignatureCosDictionary _sigDictAsync;

        /// <summary>
        /// Represents signature certificate.
        /// </summary>
        protected X509Certificate2 certificate;

        /// <summary>
        /// Defines the digest algorithm for this signature.
        /// </summary>
        protected PdfDigitalSignatureDigestAlgorithm digestAlgorithm;

        /// <summary>
        /// Defines length of the Contents PDF entry.
        /// </summary>
        protected int contentsLength = 4;

        /// <summary>
        /// Initializes a new instance of the PdfBaseDigitalSignature class.
        /// </summary>
        protected PdfBaseDigitalSignature()
        {

        }

        internal PdfSignatureCosDictionary SignatureDictionaryAsync
        {
            get
            {
                return _sigDictAsync;
            }
            set
            {
                _sigDictAsync = value;
            }
        }

        /// <summary>
        /// Gets the signature dictionary.
        /// </summary>
        public PdfCosDictionary SignatureDictionary
        {
            get
            {
                return _sigDictAsync;
            }
        }

        /// <summary>
        /// Gets or sets the location of signing.
        /// </summary>
        public string Location
        {
            get
            {
                return _sigDictAsync.GetKeyValueAsString(PdfNames.Location, "");
            }
            set
            {
                // Assigning null stores a null entry for the key rather than an empty string.
                _sigDictAsync[PdfNames.Location] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the reason of signing.
        /// </summary>
        public string Reason
        {
            get
            {
                return _sigDictAsync.GetKeyValueAsString(PdfNames.Reason, "");
            }
            set
            {
                _sigDictAsync[PdfNames.Reason] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the name of signee.
        /// </summary>
        public string Name
        {
            get
            {
                return _sigDictAsync.GetKeyValueAsString(PdfNames.Name, "");
            }
            set
            {
                _sigDictAsync[PdfNames.Name] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the signee information.
        /// </summary>
        public string ContactInfo
        {
            get
            {
                return _sigDictAsync.GetKeyValueAsString(PdfNames.ContactInfo, "");
            }
            set
            {
                _sigDictAsync[PdfNames.ContactInfo] = value == null ? null : new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the signature date.
        /// </summary>
        public DateTime SignatureDate
        {
            get
            {
                // A missing date reads back as DateTime.MinValue.
                string dateString = _sigDictAsync.GetKeyValueAsString(PdfNames.M, null);
                if (dateString != null)
                {
                    return PdfValueConverter.ParseDate(dateString);
                }
                return DateTime.MinValue;
            }
            set
            {
                // DateTime.MinValue is taken to mean "now", so reading an unset date and writing
                // it back stamps the current time.
                string sigDateStr = PdfValueConverter.FormatDate(value == DateTime.MinValue ? DateTime.Now : value);
                _sigDictAsync[PdfNames.M] = new PdfCosString(sigDateStr);
            }
        }

        /// <summary>
        /// Gets or sets the digital signature certificate.
        /// </summary>
        public virtual X509Certificate2 Certificate
        {
            get
            {
                return certificate;
            }
            set
            {
                certificate = value;
                if (certificate != null)
                {
                    // Setting a certificate overwrites Name with the certificate's simple name, so
                    // a Name set earlier is lost.
                    Name = certificate.GetNameInfo(X509NameType.SimpleName, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets the digest algorithm used to compute the signed content in the generated digital signature.
        /// </summary>
        public virtual PdfDigitalSignatureDigestAlgorithm SignatureDigestAlgorithm
        {
            get
            {
                return digestAlgorithm;
            }
            set
            {
                // Unknown is refused, so a digest algorithm that is set always names a real
                // algorithm.
                if (value == PdfDigitalSignatureDigestAlgorithm.Unknown)
                {
                    throw new ArgumentOutOfRangeException("SignatureDigestAlgorithm cannot be Unknown.");
                }
                digestAlgorithm = value;
            }
        }

        internal int ContentsLength
        {
            get
            {
                return contentsLength;
            }
            set
            {
                contentsLength = value;
            }
        }

        internal long ContentsOffset
        {
            get
            {
                return _sigDictAsync.ContentsOffset;
            }
        }

        internal long ByteRangeOffset
        {
            get
            {
                return _sigDictAsync.ByteRangeOffset;
            }
        }

        internal long RefDataOffset
        {
            get
            {
                return _sigDictAsync.RefDataOffset;
            }
        }

        internal virtual byte[] ComputeHash(PdfSignatureDataStream stream)
        {
            return null;
        }

        internal virtual int GetDigestAlgorithmIdentifierLength()
        {
            // The base class reports a fixed length of 4096; subclasses may override it.
            return 4096;
        }
    }
}
