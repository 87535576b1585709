using System;
using System.Collections.Generic;
using System.IO;

namespace MrRobot
{
    /// <summary>
    /// Reads an INI file of [Section] headers and Key=Value lines; names match without regard to
    /// case. A missing file or key reads as empty.
    /// </summary>
    public class IniFile
    {
        private Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string FilePath)
        {
            if (!File.Exists(FilePath)) return;

            string section = string.Empty;
            foreach (string text in File.ReadAllLines(FilePath))
            {
                string line = text.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0 && !line.StartsWith(";"))
                {
                    // The first of two equal keys wins.
                    string key = section + "]" + line.Substring(0, equals).Trim();
                    if (!Values.ContainsKey(key)) Values[key] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string Read(string Key, string Section)
        {
            string value;
            return Values.TryGetValue(Section + "]" + Key, out value) ? value : string.Empty;
        }

        public bool KeyExists(string Key, string Section)
        {
            return Values.ContainsKey(Section + "]" + Key);
        }

        public int ReadInt(int Default, string Key, string Section)
        {
            int value;
            return int.TryParse(Read(Key, Section), out value) ? value : Default;
        }
    }
}
