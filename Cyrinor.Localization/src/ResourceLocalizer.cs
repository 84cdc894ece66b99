/*
 * Loads a language file from the resource directory on first use and serves localized strings,
 * per-language images and per-application language codes from it. Every public lookup first calls
 * InitLocalizer. It deserializes the file, settles the current language and prunes each item's
 * values down to one entry, and all later lookups read that shared static state. Setting Language
 * or ResourcePath to a new value drops the loaded file, so the next lookup loads it again. Threads
 * that call in at the same time agree through _load_lock and _onLoading on which one loads, while
 * the others poll.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Cyrinor.Localization.FileSupport;
using System.Reflection;
using System.Configuration;
using System.Threading;

namespace Cyrinor.Localization
{
    public class ResourceLocalizer
    {
        /// <summary>
        /// As the current language, "*" is kept even though no defined language matches it, and the
        /// Strings pruning pass is skipped, so every string keeps all its values.
        /// </summary>
        private const string ALL_LANGUAGES = "*";
        private const string TEXT_PROPERTY = "Text";
        private const string HEADER_TEXT_PROPERTY = "HeaderText";
        private const string COLUMNS_PROPERTY = "Columns";
        private const string CONTROLS_PROPERTY = "Controls";
        private const string OUTPUT_FILE_POSTFIX = ".LanguageFile.xml";
        private const string DESIGN_LANGUAGE_TOKEN = "Design";

        /// <summary>
        /// Null means not loaded yet. It is assigned before pruning finishes, but the fast path in
        /// InitLocalizer ignores it while _onLoading is still true.
        /// </summary>
        private static volatile LanguageFile _lang_file = null;
        /// <summary>
        /// May hold a language the file does not define; InitLocalizer then replaces it with the
        /// first defined language.
        /// </summary>
        private static string _current_language;
        private static string _resource_dir;
        private static bool _langfile_create_enabled = false;
        private static string _language_file = "LanguageFile.xml";
        /// <summary>
        /// Set while InitLocalizer is loading, so that a concurrent caller polls instead of loading
        /// a second time; it is claimed under _load_lock.
        /// </summary>
        private static volatile bool _onLoading = false;
        /// <summary>
        /// Guards only the claim of _onLoading; the load itself runs outside the lock.
        /// </summary>
        private static readonly object _load_lock = new object();
        #region Localization debug support

        /// <summary>
        /// Returns null when no language file exists at the resource path; exceptions from a bad
        /// file propagate to the caller.
        /// </summary>
        public LanguageFile Lang_file
        {
            get
            {
                if (!InitLocalizer()) return null;
                return _lang_file;
            }
        }


        #endregion

        /// <summary>
        /// Values from app settings override the built-in file name and leave the language unset;
        /// the resource directory is the folder of the running program.
        /// </summary>
        static ResourceLocalizer()
        {
            string s = string.Empty;

            s = ConfigurationManager.AppSettings["ResourceLocalizer.LanguageFile"];
            if (!string.IsNullOrEmpty(s))
            {
                _language_file = s;
            }

            // A configured language is only a request and is checked against the file's defined
            // languages on load.
            s = ConfigurationManager.AppSettings["ResourceLocalizer.Language"];
            if (!string.IsNullOrEmpty(s))
            {
                _current_language = s;
            }

            _resource_dir = AppContext.BaseDirectory;
        }

        /// <summary>
        /// Rewinds to position 0, so the stream must support seeking and Length. It loops because a
        /// single Read may return fewer bytes than asked for.
        /// </summary>
        public static byte[] ConvertToByteArray(Stream stream)
        {
            stream.Position = 0;
            byte[] b = new byte[stream.Length];
            int realSize = 0;
            while (realSize < stream.Length) realSize += stream.Read(b, realSize, Convert.ToInt32(stream.Length) - realSize);
            return b;
        }

        /// <summary>
        /// Returns true once the file is loaded and false when it does not exist. It throws on a
        /// file with no languages, on a failed load seen by a waiting thread, or when the wait
        /// times out.
        /// </summary>
        public static bool InitLocalizer()
        {
            string default_language;
            bool wait_other;

            // Lock-free fast path that relies on both fields being volatile.
            if (_lang_file != null && !_onLoading) return true;

            lock (_load_lock)
            {
                // Checked again under the lock, because another thread may have finished loading
                // between the first check and taking the lock.
                if (_lang_file != null && !_onLoading) return true;
                wait_other = _onLoading;
                if (!wait_other) _onLoading = true;
            }

            if (wait_other)
            {
                // Another thread is doing the same job: wait for its completion
                int waited = 0;
                // Polls every 100 ms. waited reaches 5100 after 51 sleeps, so the exception comes
                // after roughly 5.1 seconds.
                while (_onLoading)
                {
                    if (waited > 5000)
                    {
                        throw new ApplicationException("waited too long");
                    }
                    waited += 100;
                    Thread.Sleep(100);
                }

                // A missing file makes the loading thread return false, but a waiting thread sees
                // null here and throws instead.
                if (_lang_file != null) return true;
                else throw new ApplicationException("error on InitLocalizer");
            }
            
            try
            {
            string langf = System.IO.Path.Combine(_resource_dir, _language_file);
            // The claim is released before returning false, so a later call can try again once the
            // file exists.
            if (!System.IO.File.Exists(langf))
            {
                _onLoading = false;
                return false;
            }
            _lang_file = LanguageFile.Deserialize(System.IO.File.ReadAllBytes(langf));
            if (_lang_file.DefinedLanguages.Items == null || _lang_file.DefinedLanguages.Items.Length == 0)
            {
                _lang_file = null;
                _onLoading = false;
                throw new System.IO.InvalidDataException("Invalid language file: no languages defined");
            }

            // Example: the configured language is "de" and the file defines en and fr, so the
            // current language becomes "en". The match here is case-sensitive.
            if (string.IsNullOrEmpty(_current_language) || !Array.Exists<LocalizationLanguageObject>(_lang_file.DefinedLanguages.Items, lng => lng.Language == _current_language))
            {
                if (_current_language != ALL_LANGUAGES) _current_language = _lang_file.DefinedLanguages.Items[0].Language;
            }
            // The first defined language is the per-item fallback when the current language has no
            // value or an empty value.
            default_language = _lang_file.DefinedLanguages.Items[0].Language;

            // Form items are pruned even when the language is "*". Only the Strings pass below is
            // skipped in that case.
            for (int f = 0; f < _lang_file.Forms.Length; f++)
            {
                for (int o = 0; o < _lang_file.Forms[f].Items.Length; o++)
                {
                    int i = Array.FindIndex<LocalizableObjectsItemValue>(_lang_file.Forms[f].Items[o].LocalizedValues, loc => loc.Language == _current_language);
                    // localized value doesn't exists or is empty
                    if (i < 0 || string.IsNullOrEmpty(_lang_file.Forms[f].Items[o].LocalizedValues[i].Value))
                    {
                        i = Array.FindIndex<LocalizableObjectsItemValue>(_lang_file.Forms[f].Items[o].LocalizedValues, loc => loc.Language == default_language);
                        if (i < 0 || string.IsNullOrEmpty(_lang_file.Forms[f].Items[o].LocalizedValues[i].Value))
                        {
                            i = 0;
                        }
                        // The fallback value is relabeled with the current language so later
                        // lookups by language find it. Example: current "fr", values en="Open" and
                        // fr="" become the single entry fr="Open".
                        _lang_file.Forms[f].Items[o].LocalizedValues[i].Language = _current_language;
                    }

                    // Other languages' values are discarded here, which is why changing the
                    // language must force a reload.
                    _lang_file.Forms[f].Items[o].LocalizedValues = new LocalizableObjectsItemValue[] { _lang_file.Forms[f].Items[o].LocalizedValues[i] };
                }
            }

            if (_current_language != ALL_LANGUAGES)
            {
                for (int str = 0; str < _lang_file.Strings.Items.Length; str++)
                {
                    // Marks whether a value exists for the current language
                    bool translate_me = true;
                    int i = Array.FindIndex<LocalizableObjectsItemValue>(_lang_file.Strings.Items[str].LocalizedValues, loc => loc.Language == _current_language);
                    if (i < 0 || string.IsNullOrEmpty(_lang_file.Strings.Items[str].LocalizedValues[i].Value))
                    {
                        i = Array.FindIndex<LocalizableObjectsItemValue>(_lang_file.Strings.Items[str].LocalizedValues, loc => loc.Language == default_language);
                        if (i < 0 || string.IsNullOrEmpty(_lang_file.Strings.Items[str].LocalizedValues[i].Value))
                        {
                            i = 0;
                        }
                        _lang_file.Strings.Items[str].LocalizedValues[i].Language = _current_language;
                        translate_me = false;
                    }
                    _lang_file.Strings.Items[str].LocalizedValues = new LocalizableObjectsItemValue[] { _lang_file.Strings.Items[str].LocalizedValues[i] };
                    // IsTranslate lets callers tell a real translation from a fallback that was
                    // relabeled.
                    _lang_file.Strings.Items[str].LocalizedValues[0].IsTranslate = translate_me;
                }
            }

            GC.Collect();

            // Clearing the flag last publishes the fully pruned file to the fast path and releases
            // any waiting threads.
            _onLoading = false;

            return true;
            }
            catch
            {
                // Resetting both fields lets the next call retry the load. Threads already waiting
                // see null and throw.
                _lang_file = null;
                _onLoading = false;
                throw;
            }
        }

        /// <summary>
        /// Compares languages case-insensitively and takes the first match. An empty value becomes
        /// null so the caller falls back to its default.
        /// </summary>
        private static string GetCurLangItemValue(LocalizableObjectsItem item)
        {
            string ret = null;
            foreach (LocalizableObjectsItemValue ov in item.LocalizedValues)
            {
                if (String.Compare(ov.Language, _current_language, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ret = string.IsNullOrEmpty(ov.Value) ? null : ov.Value;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// The token doubles as the fallback text when no translation is found.
        /// </summary>
        public static string LocalizeString(string token_str)
        {
            return LocalizeString(token_str, token_str);
        }

        /// <summary>
        /// Localize using lookup token and default value (def).
        /// The def value is returned if no token can be found.
        /// </summary>
        /// <param name="token_str">token to fetch from resources</param>
        /// <param name="def">default value</param>
        /// <returns>string of localized value or default value</returns>
        private static string LocalizeString(string token_str, string def)
        {
            // An empty default falls back to the token itself.
            string ret = string.IsNullOrEmpty(def) ? token_str : def;

            if (!InitLocalizer()) 
                return ret;

            // Lets assume that file is nicely sorted by name and BinarySearching can be done
            LocalizableObjectsItem liToFind = new LocalizableObjectsItem();
            liToFind.Name = token_str;
            // The binary search is valid only if Strings.Items is sorted in
            // LocalizableObjectComparer's order. In an unsorted file a present token can be missed
            // and the default returned.
            int strIndex = Array.BinarySearch<LocalizableObjectsItem>(_lang_file.Strings.Items, liToFind, new LocalizableObjectComparer());
            if (strIndex < 0) 
                return ret;

            string val = GetCurLangItemValue(_lang_file.Strings.Items[strIndex]);
            if (val == null) 
                return ret;
            else return val;
        }

        /// <summary>
        /// Load image from the resource directory, in the subfolder of the current language
        /// </summary>
        /// <param name="name">Image file name</param>
        /// <returns>Image</returns>
        public static Image LoadImageFromAppearanceStore(string name)
        {
            // Continues without a language file as long as a language is already set, for example
            // from app settings.
            if (!InitLocalizer() && _current_language == null)
                return null;

            // The image path is the resource directory, then a subfolder named after the current
            // language, then the file name.
            string s = System.IO.Path.Combine(System.IO.Path.Combine(_resource_dir, _current_language), name);
            if (string.IsNullOrEmpty(s))
                return null;

            if (!(System.IO.File.Exists(s)))
                return null;

            // Image.FromFile keeps the file open until the caller disposes the image.
            return System.Drawing.Image.FromFile(s);
        }

        /// <summary>
        /// Matches the application name and language case-insensitively. Returns 0 when no file is
        /// loaded or no code matches.
        /// </summary>
        public static int GetLanguageCode(string application_name)
        {
            if (!InitLocalizer()) return 0;

            foreach (LocalizationCodesApplication lca in _lang_file.LanguageCodes.Application)
            {
                if (String.Compare(lca.Name, application_name, true) == 0)
                {
                    foreach (LocalizationCodesApplicationCode c in lca.Code)
                    {
                        if (String.Compare(c.Language, _current_language, true) == 0)
                        {
                            return c.Value;
                        }
                    }
                }
            }

            return 0;
        }

        public static string Language
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                // Setting the same value is ignored, so the loaded file is not needlessly dropped.
                if (_current_language == value) return;
                _current_language = value;
                // Dropping the file forces a reload, because pruning kept only the previous
                // language's values.
                _lang_file = null;
            }
            get
            {
                return _current_language;
            }
        }

        public static string ResourcePath
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                // A directory that does not exist is ignored without any error.
                if (!(Directory.Exists(value))) return;
                if (value == _resource_dir) return;
                _resource_dir = value;
                _lang_file = null;
            }
            get
            {
                return _resource_dir;
            }
        }

        public static bool LangfileCreateEnabled
        {
            set
            {
                _langfile_create_enabled = value;
            }
            get
            {
                return _langfile_create_enabled;
            }
        }

        public static string FileName
        {
            set
            {
                // Unlike Language and ResourcePath, this leaves an already loaded file in place;
                // the new name is read on the next load.
                _language_file = value;
            }
            get
            {
                return _language_file;
            }
        }

        public static LocalizationLanguageObject[] GetDefinedLanguages()
        {
            if (!InitLocalizer()) return null;
            // Returns only the enabled languages, which may be an empty array. Returns null when
            // no file exists.
            return Array.FindAll(_lang_file.DefinedLanguages.Items, l => l.Enabled);
        }
    }
}
