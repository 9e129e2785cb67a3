using System;
using System.Collections.Generic;
using System.IO;

namespace BlendSync
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers of an ini file, in managed
    /// code. Sections and keys match without regard to case. Nothing touches the file until a
    /// setting is written.
    /// </summary>
    public class IniFile
    {
        string path;

        public IniFile(string iniPath)
        {
            path = iniPath;
        }

        /// <summary>
        /// The value of key in section, cut to size - 1 characters, or defaultValue when the file,
        /// the section or the key is missing.
        /// </summary>
        public string ReadSetting(string section, string key, uint size, string defaultValue)
        {
            if (!File.Exists(path))
                return defaultValue;
            List<string> lines = new List<string>(File.ReadAllLines(path));
            int line = FindKey(lines, FindSection(lines, section), key);
            if (line < 0)
                return defaultValue;
            string value = lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
            return value.Length < size ? value : value.Substring(0, (int)Math.Max(size, 1) - 1);
        }

        /// <summary>
        /// Sets key in section to value, adding the file, the section or the key when missing.
        /// </summary>
        public void WriteSetting(string section, string key, string value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int start = FindSection(lines, section);
            int line = FindKey(lines, start, key);
            if (line >= 0)
                lines[line] = key + "=" + value;
            else if (start < 0)
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            else
            {
                // After the section's last setting, before the blank lines that end it.
                int end = start + 1;
                for (int i = start + 1; i < lines.Count && !IsHeader(lines[i]); i++)
                    if (lines[i].Trim() != "")
                        end = i + 1;
                lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        static bool IsHeader(string line)
        {
            line = line.Trim();
            return line.StartsWith("[") && line.EndsWith("]");
        }

        static int FindSection(List<string> lines, string section)
        {
            return lines.FindIndex(l => IsHeader(l) && l.Trim().Trim('[', ']').Trim().Equals(section, StringComparison.OrdinalIgnoreCase));
        }

        static int FindKey(List<string> lines, int section, string key)
        {
            if (section < 0)
                return -1;
            for (int i = section + 1; i < lines.Count && !IsHeader(lines[i]); i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && lines[i].Substring(0, eq).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
