// Stand-in for the hyjiacan.py4n pinyin package (see PinyinUtil.cs): the tone-marked readings of a
// character, read once from Debian's golang-github-mozillazg-go-pinyin-dev dictionary file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace hyjiacan.py4n
{
    public enum PinyinFormat
    {
        WITH_TONE_MARK
    }

    public static class Pinyin4Net
    {
        public static string DictionaryFile = "/usr/share/gocode/src/github.com/mozillazg/go-pinyin/pinyin_dict.go";

        static Dictionary<int, string[]> dictionary;

        /// <summary>
        /// Every reading of the character, first the most common one; empty when it has none.
        /// </summary>
        public static string[] GetPinyin(char ch, PinyinFormat format)
        {
            if (dictionary == null)
            {
                dictionary = Load(DictionaryFile);
            }
            return dictionary.TryGetValue(ch, out string[] readings) ? readings : new string[0];
        }

        /// <summary>
        /// Lines read like <c>0x4F60: "nǐ",</c>; several readings are separated by commas.
        /// </summary>
        static Dictionary<int, string[]> Load(string file)
        {
            var result = new Dictionary<int, string[]>();
            foreach (string line in File.ReadLines(file))
            {
                string text = line.Trim();
                int colon = text.IndexOf(':');
                if (!text.StartsWith("0x") || colon < 0)
                    continue;
                int code = int.Parse(text.Substring(2, colon - 2), NumberStyles.HexNumber);
                string readings = text.Substring(colon + 1).Trim().TrimEnd(',').Trim('"');
                result[code] = readings.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return result;
        }
    }
}
