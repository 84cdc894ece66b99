/*
 * Maps a key to a string through two parallel static arrays, giving the entry at the key's index
 * or an empty string when there is no match.
 */
namespace Mivoza.Pdf.NetStandard
{
    using System;

    internal class QueueAttribute
    {
        private static string[] address = new string[0];
        private static string[] previousAddress = new string[0];
        internal static string ListMemory(string key)
        {

            string output = "";

            int addressOffset = Array.IndexOf(QueueAttribute.address, key);

            // Array.IndexOf returns -1 for a missing key, and the length check keeps a shorter
            // second array from being read past its end.
            if (addressOffset >= 0 && addressOffset < QueueAttribute.previousAddress.Length)
            {
                output = QueueAttribute.previousAddress[addressOffset];
            }

            return output;
        }
    }
}
