using System;
using System.Collections.Generic;
using System.IO;

namespace MetroSidebarData.Ini
{
    public static class IniFileSettings
    {
        /// <summary>
        /// False compares section and key names ignoring case.
        /// </summary>
        public static bool CaseSensitive { get; set; }

        internal static bool NameEquals(string a, string b)
        {
            return String.Equals(a, b, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }

    public class IniFileValue
    {
        public IniFileValue(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    /// An INI file built in memory: each section is made on first use and Save writes it as
    /// [name] followed by its key=value lines.
    /// </summary>
    public class IniFile
    {
        private Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, string> this[string section]
        {
            get
            {
                if (!sections.ContainsKey(section)) sections[section] = new Dictionary<string, string>();
                return sections[section];
            }
        }

        public void Save(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
                {
                    writer.WriteLine("[" + section.Key + "]");
                    foreach (KeyValuePair<string, string> value in section.Value)
                    {
                        writer.WriteLine(value.Key + "=" + value.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads an INI file forward: GotoSection moves to a section's header, GotoValue to a key of
    /// that section.
    /// </summary>
    public class IniFileReader
    {
        private StreamReader reader;
        private bool inSection = false;

        public IniFileReader(string path)
        {
            // A missing file throws here.
            reader = new StreamReader(path);
        }

        public void GotoSection(string name)
        {
            string line;
            inSection = false;
            while ((line = reader.ReadLine()) != null)
            {
                if (IsSection(line) && IniFileSettings.NameEquals(line.Trim().Trim('[', ']'), name))
                {
                    inSection = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Gives the value of key in the current section, or null where the section has none.
        /// </summary>
        public IniFileValue GotoValue(string key)
        {
            string line;
            while (inSection && (line = reader.ReadLine()) != null)
            {
                if (IsSection(line))
                {
                    inSection = false;
                    break;
                }
                int equals = line.IndexOf('=');
                if (equals > 0 && IniFileSettings.NameEquals(line.Substring(0, equals).Trim(), key))
                {
                    return new IniFileValue(line.Substring(equals + 1));
                }
            }
            return null;
        }

        public void Close()
        {
            reader.Close();
        }

        private static bool IsSection(string line)
        {
            line = line.Trim();
            return line.StartsWith("[") && line.EndsWith("]");
        }
    }
}
