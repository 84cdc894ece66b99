/*
 * Prepares a password string through a stringprep-style pipeline over the SaslPrepTables tables.
 * It rejects unassigned code points, deletes mapped-to-nothing chars, turns non-ASCII spaces into
 * ' ', normalizes, then rejects prohibited chars and invalid bidirectional mixes. Prepare is the
 * only non-private method, and the static helpers work in place on a StringBuilder, so each step
 * sees the output of the step before. Failures throw ArgumentException, and a null input throws
 * ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.NetStandard {
    internal class SaslPrep {
        public SaslPrep() {
        }
        /// <summary>
        /// Normalizes and validates a password. Unassigned code points fail first, then the chars
        /// in previousAddress are deleted and each char in parentWindow becomes a plain space
        /// before Normalize runs. Prohibited chars are checked only after that, so a
        /// parentWindow char in the input is already a space by then and no longer trips the later
        /// parentWindow test.
        /// </summary>
        internal static string Prepare(string input) {
            if (input == null) {
                throw new ArgumentNullException("input");
            }

            var builder = new StringBuilder(input);

            // Unassigned code points are checked on the raw input, before any mapping can remove
            // them.
            if (ContainsAny(builder, SaslPrepTables.Unassigned)) {
                throw new ArgumentException("Password contains unassigned codepoints.");
            }

            // MappedToNothing is a char[][], so the range overload runs and deletes every char
            // inside each listed range.
            RemoveAll(builder, SaslPrepTables.MappedToNothing);

            // Non-ASCII spaces are replaced one for one, so indexes stay valid while the loop
            // walks the builder.
            for (var i = 0; i < builder.Length; i++) {
                if (Array.IndexOf(SaslPrepTables.NonAsciiSpaces, builder[i]) != -1) {
                    builder[i] = ' ';
                }
            }
            // Normalize runs on the mapped text. The prohibited and direction checks below test
            // its result, not the input.
            builder = new StringBuilder(UnicodeNormalizer.Normalize(builder.ToString()));

            if (ContainsAny(builder, SaslPrepTables.NonAsciiSpaces)
                || ContainsAny(builder, SaslPrepTables.ControlCharacters)
                || ContainsAny(builder, SaslPrepTables.PrivateUse)
                || ContainsAny(builder, SaslPrepTables.NonCharacters)
                || ContainsAny(builder, SaslPrepTables.Surrogates)
                || ContainsAny(builder, SaslPrepTables.InappropriateForPlainText)
                || ContainsAny(builder, SaslPrepTables.InappropriateForCanonical)
                || ContainsAny(builder, SaslPrepTables.DisplayPropertyChanging)
                || ContainsAny(builder, SaslPrepTables.Tagging)) {
                throw new ArgumentException("Password contains prohibited characters.");
            }

            // containsLTRChars is set from the RightToLeft table and containsRTLChars from the
            // LeftToRight table; a string that matches both tables is rejected.
            var containsLTRChars = ContainsAny(builder, SaslPrepTables.RightToLeft);
            var containsRTLChars = ContainsAny(builder, SaslPrepTables.LeftToRight);

            if (containsLTRChars && containsRTLChars) {
                throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
            }

            // When the RightToLeft table matches, the first and last chars must also be in it. An
            // empty normalized string never reaches these indexes, because neither table matches
            // it.
            if (containsLTRChars) {
                if (!ContainsAny(builder[0], SaslPrepTables.RightToLeft)
                    || !ContainsAny(builder[builder.Length - 1], SaslPrepTables.RightToLeft)) {
                    throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Checks each listed char against every position and stops at the first hit; the cost is
        /// chars.Length times builder.Length.
        /// </summary>
        private static bool ContainsAny(StringBuilder builder, char[] chars) {
            for (var j = 0; j < chars.Length; j++) {
                var ch = chars[j];
                for (var i = 0; i < builder.Length; i++) {
                    if (ch == builder[i]) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each entry is either one char, matched exactly, or a two-char inclusive range; entries
        /// of any other length are skipped.
        /// </summary>
        private static bool ContainsAny(StringBuilder builder, char[][] ranges) {
            for (var j = 0; j < ranges.Length; j++) {
                var chars = ranges[j];
                if (1 == chars.Length) {
                    var ch = chars[0];
                    for (var i = 0; i < builder.Length; i++) {
                        if (ch == builder[i]) {
                            return true;
                        }
                    }
                }
                else if (2 == chars.Length) {
                    var first = chars[0];
                    var last = chars[1];
                    for (var i = 0; i < builder.Length; i++) {
                        if (first <= builder[i] && last >= builder[i]) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Single-char form of the range test, used for the first-char and last-char checks in
        /// Prepare.
        /// </summary>
        private static bool ContainsAny(char value, char[][] ranges) {
            for (var j = 0; j < ranges.Length; j++) {
                var chars = ranges[j];
                if (1 == chars.Length) {
                    var ch = chars[0];
                    if (value == ch) {
                        return true;
                    }
                }
                else if (2 == chars.Length) {
                    var last = chars[1];
                    var first = chars[0];
                    if (first <= value && last >= value) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The index advances only when nothing was removed, so runs of the same char are all
        /// deleted. For 'a', 'x', 'x', 'b' with ch 'x', both x chars go and i stays at 1 until it
        /// reaches 'b'.
        /// </summary>
        private static void RemoveAll(StringBuilder builder, char[] chars) {
            for (var j = 0; j < chars.Length; j++) {
                var ch = chars[j];
                for (var i = 0; i < builder.Length;) {
                    if (ch == builder[i]) {
                        builder.Remove(i, 1);
                    }
                    else {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same deletion walk as above, once per entry, with ranges matched inclusively.
        /// </summary>
        private static void RemoveAll(StringBuilder builder, char[][] ranges) {
            for (var j = 0; j < ranges.Length; j++) {
                var chars = ranges[j];
                if (1 == chars.Length) {
                    var ch = chars[0];
                    for (var i = 0; i < builder.Length;) {
                        if (ch == builder[i]) {
                            builder.Remove(i, 1);
                        }
                        else {
                            i++;
                        }
                    }
                }
                else if (2 == chars.Length) {
                    var first = chars[0];
                    var last = chars[1];
                    for (var i = 0; i < builder.Length;) {
                        if (first <= builder[i] && last >= builder[i]) {
                            builder.Remove(i, 1);
                        }
                        else {
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each char in chars with the string at the same index of replacements, or just
        /// removes it when that string is null.
        /// </summary>
        private static void ReplaceAll(StringBuilder builder, char[] chars, string[] replacements) {
            for (var j = 0; j < chars.Length; j++) {
                var ch = chars[j];
                for (var i = 0; i < builder.Length;) {
                    if (ch == builder[i]) {
                        builder.Remove(i, 1);
                        if (replacements[j] != null) {
                            builder.Insert(i, replacements[j]);
                            // After an insert, i moves to the last inserted char rather than past
                            // it, so that char is compared again on the next pass.
                            i += replacements[j].Length - 1;
                        }
                    }
                    else {
                        i++;
                    }
                }
            }
        }
    }
}
