using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace 文字转语音.Utils
{
    public class PinyinHelper
    {
        /// <summary>
        /// Data/pinyin.txt: one common character a line, then its readings with the tone as a
        /// digit (5 for the neutral tone, v for ü), e.g. "行 hang2 xing2".
        /// </summary>
        private static readonly Lazy<Dictionary<string, string[]>> readings = new Lazy<Dictionary<string, string[]>>(() =>
            File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Data", "pinyin.txt"))
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length > 1)
                .ToDictionary(fields => fields[0], fields => fields.Skip(1).ToArray()));

        /// <summary>
        /// The readings of one character, or null for a character the table doesn't hold.
        /// </summary>
        public static ArrayList GetPinYinArray(string character)
        {
            return readings.Value.TryGetValue(character, out var found) ? new ArrayList(found) : null;
        }
    }
}
