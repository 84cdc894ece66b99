/*
 * Declares a serializable exception type whose public constructors pass an optional message and
 * inner exception straight to System.Exception.
 */
namespace Cyrinor
{
    [System.Serializable]
    public class GDTUncompatibleFileEx : System.Exception
    {
        public GDTUncompatibleFileEx() : base() { }
        public GDTUncompatibleFileEx(string message) : base(message) { }
        /// <summary>
        /// Keeps the causing exception as InnerException so the underlying failure stays reachable.
        /// </summary>
        public GDTUncompatibleFileEx(string message, System.Exception inner) : base(message, inner) { }
        protected GDTUncompatibleFileEx(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        { }
    }
}
