using System;
using System.IO;
using System.Runtime.Serialization;

namespace Cyrinor
{
    /// <summary>
    /// Provides a method for performing a deep copy of an object. Data contract serialization is used to perform the copy.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "all")]
    public static class ObjectCopier
    {
        /// <summary>
        /// Perform a deep Copy of the object.
        /// </summary>
        /// <typeparam name="T">The type of object being copied.</typeparam>
        /// <param name="source">The object instance to copy.</param>
        /// <returns>The copied object.</returns>
        public static T Clone<T>(T source)
        {
            // The check uses the static type T, not the runtime type, and it runs before the null
            // check, so a null source of a non-serializable T still throws.
            if (!typeof(T).IsSerializable) throw new ArgumentException("The type must be serializable.", "source");
            if (Object.ReferenceEquals(source, null)) return default(T);

            using (Stream stream = new MemoryStream())
            {
                // Keeping object references preserves shared instances and cycles in the copy
                // instead of duplicating them or failing.
                DataContractSerializer serializer = new DataContractSerializer(typeof(T), new DataContractSerializerSettings { PreserveObjectReferences = true });
                serializer.WriteObject(stream, source);
                // The stream must be rewound, otherwise the read would start at the end of the
                // data just written.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
