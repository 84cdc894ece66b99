/*
 * Re-encodes text for a Code 93 barcode so that every character code from 0 to 127 can be
 * represented. Initialize widens the accepted character set to the full 0–127 range and builds a
 * lookup table from each of those characters to one or two characters from the base symbology.
 * GetDataToEncode then rewrites the input through that table before encoding. GetDataToEncode
 * reads lastUserData, which is filled only by Initialize, so Initialize must run first.
 */
using Mivoza.Pdf.NetStandard;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode93ExtendedBarcode : PdfCode93Barcode
    {
        /// <summary>
        /// Lookup table from each input character to its replacement sequence. Every entry holds
        /// either one character (space, digits, uppercase letters) or a prefix character ('û', 'ü',
        /// 'ý' or 'þ') followed by an uppercase letter. It stays null until Initialize runs.
        /// </summary>
        Dictionary<char, char[]> lastUserData;

        public PdfCode93ExtendedBarcode()
        { }

        /// <summary>
        /// The data is handed unchanged to the base constructor; this class adds no checks of its
        /// own.
        /// </summary>
        public PdfCode93ExtendedBarcode(string data) : base(data)
        { }

        protected override void Initialize()
        {
            // The base setup runs first, so the allowedSymbols assignment below replaces whatever
            // value the base left.
            base.Initialize();

            // The accepted set is built by concatenation: codes 0–31, then space and '!', then the
            // double quote as (char)34 because a verbatim string cannot hold a lone quote, then
            // the printable range, and finally code 127.
            allowedSymbols = @"" + (char)0 + (char)01 + (char)02 + (char)03 + (char)04 + (char)05 + (char)06 + (char)07 + (char)08 + (char)09 + (char)10 + (char)11 + (char)12 + (char)13 + (char)14 + (char)15 + (char)16 + (char)17 + (char)18 + (char)19 + (char)20 + (char)21 + (char)22 + (char)23 + (char)24 + (char)25 + (char)26 + (char)27 + (char)28 + (char)29 + (char)30 + (char)31 + @" !" + (char)34 + @"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\]^_`abcdefghijklmnopqrstuvwxyz{|}~" + (char)127;

            // Each Initialize call starts a fresh table, so calling it again discards any earlier
            // entries instead of merging with them.
            lastUserData = new Dictionary<char, char[]>();

            // Codes 0–31 map to two characters. Codes 1–26 use 'û' followed by the letter at the
            // same position, so (char)5 becomes 'û','E'. Code 0 becomes 'ü','U', and codes 27–31
            // become 'ü' followed by 'A'–'E'.
            lastUserData[(char)0] = new[] { 'ü', 'U' };
            lastUserData[(char)01] = new[] { 'û', 'A' };
            lastUserData[(char)02] = new[] { 'û', 'B' };
            lastUserData[(char)03] = new[] { 'û', 'C' };
            lastUserData[(char)04] = new[] { 'û', 'D' };
            lastUserData[(char)05] = new[] { 'û', 'E' };
            lastUserData[(char)06] = new[] { 'û', 'F' };
            lastUserData[(char)07] = new[] { 'û', 'G' };
            lastUserData[(char)08] = new[] { 'û', 'H' };
            lastUserData[(char)09] = new[] { 'û', 'I' };
            lastUserData[(char)10] = new[] { 'û', 'J' };
            lastUserData[(char)11] = new[] { 'û', 'K' };
            lastUserData[(char)12] = new[] { 'û', 'L' };
            lastUserData[(char)13] = new[] { 'û', 'M' };
            lastUserData[(char)14] = new[] { 'û', 'N' };
            lastUserData[(char)15] = new[] { 'û', 'O' };
            lastUserData[(char)16] = new[] { 'û', 'P' };
            lastUserData[(char)17] = new[] { 'û', 'Q' };
            lastUserData[(char)18] = new[] { 'û', 'R' };
            lastUserData[(char)19] = new[] { 'û', 'S' };
            lastUserData[(char)20] = new[] { 'û', 'T' };
            lastUserData[(char)21] = new[] { 'û', 'U' };
            lastUserData[(char)22] = new[] { 'û', 'V' };
            lastUserData[(char)23] = new[] { 'û', 'W' };
            lastUserData[(char)24] = new[] { 'û', 'X' };
            lastUserData[(char)25] = new[] { 'û', 'Y' };
            lastUserData[(char)26] = new[] { 'û', 'Z' };
            lastUserData[(char)27] = new[] { 'ü', 'A' };
            lastUserData[(char)28] = new[] { 'ü', 'B' };
            lastUserData[(char)29] = new[] { 'ü', 'C' };
            lastUserData[(char)30] = new[] { 'ü', 'D' };
            lastUserData[(char)31] = new[] { 'ü', 'E' };

            // Space is one of the characters that map to themselves, so it costs a single output
            // character.
            lastUserData[(char)32] = new[] { (char)32 };
            // Codes 33–47 follow 'ý' with the letters 'A' to 'O' in order; for example '%' (37)
            // becomes 'ý','E'.
            lastUserData[(char)33/*!*/] = new[] { 'ý', 'A' };
            lastUserData[(char)34/*"*/] = new[] { 'ý', 'B' };
            lastUserData[(char)35/*#*/] = new[] { 'ý', 'C' };
            lastUserData[(char)36/*$*/] = new[] { 'ý', 'D' };
            lastUserData[(char)37/*%*/] = new[] { 'ý', 'E' };
            lastUserData[(char)38/*&*/] = new[] { 'ý', 'F' };
            lastUserData[(char)39/*' */] = new[] { 'ý', 'G' };
            lastUserData[(char)40/*(*/] = new[] { 'ý', 'H' };
            lastUserData[(char)41/*)*/] = new[] { 'ý', 'I' };
            lastUserData[(char)42/***/] = new[] { 'ý', 'J' };
            lastUserData[(char)43/*+*/] = new[] { 'ý', 'K' };
            lastUserData[(char)44/*,*/] = new[] { 'ý', 'L' };
            lastUserData[(char)45/*-*/] = new[] { 'ý', 'M' };
            lastUserData[(char)46/*.*/] = new[] { 'ý', 'N' };
            lastUserData[(char)47/*/*/] = new[] { 'ý', 'O' };
            // The digits 0–9 pass through unchanged, one character each.
            lastUserData[(char)48/*0*/] = new[] { (char)48 };
            lastUserData[(char)49/*1*/] = new[] { (char)49 };
            lastUserData[(char)50/*2*/] = new[] { (char)50 };
            lastUserData[(char)51/*3*/] = new[] { (char)51 };
            lastUserData[(char)52/*4*/] = new[] { (char)52 };
            lastUserData[(char)53/*5*/] = new[] { (char)53 };
            lastUserData[(char)54/*6*/] = new[] { (char)54 };
            lastUserData[(char)55/*7*/] = new[] { (char)55 };
            lastUserData[(char)56/*8*/] = new[] { (char)56 };
            lastUserData[(char)57/*9*/] = new[] { (char)57 };
            // The colon breaks the 'ý' run and takes 'Z', while ';' through '?' continue with 'ü'
            // and the letters 'F'–'J'.
            lastUserData[(char)58/*:*/] = new[] { 'ý', 'Z' };
            lastUserData[(char)59/*;*/] = new[] { 'ü', 'F' };
            lastUserData[(char)60/*<*/] = new[] { 'ü', 'G' };
            lastUserData[(char)61/*=*/] = new[] { 'ü', 'H' };
            lastUserData[(char)62/*>*/] = new[] { 'ü', 'I' };
            lastUserData[(char)63/*?*/] = new[] { 'ü', 'J' };

            // '@' and, below, '`' sit between the 'ü' runs, taking 'V' and 'W'.
            lastUserData[(char)64/*@*/] = new[] { 'ü', 'V' };
            // Uppercase letters map to themselves, so an all-uppercase input keeps its length.
            lastUserData[(char)65/*A*/] = new[] { (char)65 };
            lastUserData[(char)66/*B*/] = new[] { (char)66 };
            lastUserData[(char)67/*C*/] = new[] { (char)67 };
            lastUserData[(char)68/*D*/] = new[] { (char)68 };
            lastUserData[(char)69/*E*/] = new[] { (char)69 };
            lastUserData[(char)70/*F*/] = new[] { (char)70 };
            lastUserData[(char)71/*G*/] = new[] { (char)71 };
            lastUserData[(char)72/*H*/] = new[] { (char)72 };
            lastUserData[(char)73/*I*/] = new[] { (char)73 };
            lastUserData[(char)74/*J*/] = new[] { (char)74 };
            lastUserData[(char)75/*K*/] = new[] { (char)75 };
            lastUserData[(char)76/*L*/] = new[] { (char)76 };
            lastUserData[(char)77/*M*/] = new[] { (char)77 };
            lastUserData[(char)78/*N*/] = new[] { (char)78 };
            lastUserData[(char)79/*O*/] = new[] { (char)79 };
            lastUserData[(char)80/*P*/] = new[] { (char)80 };
            lastUserData[(char)81/*Q*/] = new[] { (char)81 };
            lastUserData[(char)82/*R*/] = new[] { (char)82 };
            lastUserData[(char)83/*S*/] = new[] { (char)83 };
            lastUserData[(char)84/*T*/] = new[] { (char)84 };
            lastUserData[(char)85/*U*/] = new[] { (char)85 };
            lastUserData[(char)86/*V*/] = new[] { (char)86 };
            lastUserData[(char)87/*W*/] = new[] { (char)87 };
            lastUserData[(char)88/*X*/] = new[] { (char)88 };
            lastUserData[(char)89/*Y*/] = new[] { (char)89 };
            lastUserData[(char)90/*Z*/] = new[] { (char)90 };
            // '[' through '_' take 'ü' with the letters 'K' to 'O'.
            lastUserData[(char)91/*[*/] = new[] { 'ü', 'K' };
            lastUserData[(char)92/*\*/] = new[] { 'ü', 'L' };
            lastUserData[(char)93/*]*/] = new[] { 'ü', 'M' };
            lastUserData[(char)94/*^*/] = new[] { 'ü', 'N' };
            lastUserData[(char)95/*_*/] = new[] { 'ü', 'O' };

            lastUserData[(char)96/*`*/] = new[] { 'ü', 'W' };
            // Lowercase letters become 'þ' plus the matching uppercase letter; for example 'q'
            // becomes 'þ','Q'.
            lastUserData[(char)97/*a*/] = new[] { 'þ', 'A' };
            lastUserData[(char)98/*b*/] = new[] { 'þ', 'B' };
            lastUserData[(char)99/*c*/] = new[] { 'þ', 'C' };
            lastUserData[(char)100/*d*/] = new[] { 'þ', 'D' };
            lastUserData[(char)101/*e*/] = new[] { 'þ', 'E' };
            lastUserData[(char)102/*f*/] = new[] { 'þ', 'F' };
            lastUserData[(char)103/*g*/] = new[] { 'þ', 'G' };
            lastUserData[(char)104/*h*/] = new[] { 'þ', 'H' };
            lastUserData[(char)105/*i*/] = new[] { 'þ', 'I' };
            lastUserData[(char)106/*j*/] = new[] { 'þ', 'J' };
            lastUserData[(char)107/*k*/] = new[] { 'þ', 'K' };
            lastUserData[(char)108/*l*/] = new[] { 'þ', 'L' };
            lastUserData[(char)109/*m*/] = new[] { 'þ', 'M' };
            lastUserData[(char)110/*n*/] = new[] { 'þ', 'N' };
            lastUserData[(char)111/*o*/] = new[] { 'þ', 'O' };
            lastUserData[(char)112/*p*/] = new[] { 'þ', 'P' };
            lastUserData[(char)113/*q*/] = new[] { 'þ', 'Q' };
            lastUserData[(char)114/*r*/] = new[] { 'þ', 'R' };
            lastUserData[(char)115/*s*/] = new[] { 'þ', 'S' };
            lastUserData[(char)116/*t*/] = new[] { 'þ', 'T' };
            lastUserData[(char)117/*u*/] = new[] { 'þ', 'U' };
            lastUserData[(char)118/*v*/] = new[] { 'þ', 'V' };
            lastUserData[(char)119/*w*/] = new[] { 'þ', 'W' };
            lastUserData[(char)120/*x*/] = new[] { 'þ', 'X' };
            lastUserData[(char)121/*y*/] = new[] { 'þ', 'Y' };
            lastUserData[(char)122/*z*/] = new[] { 'þ', 'Z' };
            // '{' through '~' and code 127 finish the 'ü' run with the letters 'P' to 'T'.
            lastUserData[(char)123/*{*/] = new[] { 'ü', 'P' };
            lastUserData[(char)124/*| */] = new[] { 'ü', 'Q' };
            lastUserData[(char)125/*}*/] = new[] { 'ü', 'R' };
            lastUserData[(char)126/*~*/] = new[] { 'ü', 'S' };
            lastUserData[(char)127] = new[] { 'ü', 'T' };
        }

        /// <summary>
        /// Expands each input character into its table sequence, so the output can be up to twice
        /// as long as the input. For example, "a1" becomes 'þ','A','1'. An empty input gives an
        /// empty string.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {

            StringBuilder userData = new StringBuilder();

            for (int i = 0; i < originalData.Length; i++)
            {
                // The dictionary indexer throws KeyNotFoundException for any character without an
                // entry, which means any character above code 127.
                char[] chById = lastUserData[originalData[i]];

                if (chById != null)
                {
                    for (int z = 0; z < chById.Length; z++)
                    {
                        // Characters are appended in table order, so the prefix character always
                        // comes before its letter.
                        userData.Append(chById[z]);
                    }
                }
            }
            // The expanded string replaces the original text as the input to the base encoder.
            return userData.ToString();
        }
    }
}
