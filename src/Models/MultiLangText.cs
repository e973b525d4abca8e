/*
 * Keeps Vietnamese and English texts in two parallel lists at matching indexes. Get returns the
 * text for Utils.Language, or an empty string for an unknown index or unknown Vietnamese text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxnoDex.Models
{
    public class MultiLangText
    {
        public List<string> Vie;
        public List<string> Eng;

        public MultiLangText()
        {
            this.Vie = new List<string>();
            this.Eng = new List<string>();
        }

        public int Add(string vie, string eng)
        {
            this.Vie.Add(vie);
            this.Eng.Add(eng);

            return this.Vie.Count - 1;
        }

        public string Get(int idx)
        {
            if (idx >= 0 && idx < this.Eng.Count)
            {
                if (Utils.Language == Languages.Eng)
                    return Eng[idx];
                return Vie[idx];
            }

            return string.Empty;
        }

        /// <summary>
        /// The text is trimmed and must then match exactly. No match gives index -1 and so an empty
        /// string; a null argument throws.
        /// </summary>
        public string Get(string vie)
        {
            vie = vie.Trim();

            var idx = Vie.FindIndex(p => p == vie);
            return Get(idx);
        }
    }
}
