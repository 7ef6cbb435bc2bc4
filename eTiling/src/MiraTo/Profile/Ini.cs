using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MiraTo.Profile
{
    /// <summary>
    /// Profile kept in a Windows-style .ini file ("[Section]" lines followed by "entry=value"
    /// lines). Names match without regard to case; a missing file, section or entry reads as
    /// null, and writing creates what is missing.
    /// </summary>
    public class Ini : Profile
    {
        public Ini(string fileName)
            : base(fileName)
        {
        }

        public override object GetValue(string section, string entry)
        {
            VerifyName();
            if (!File.Exists(Name))
            {
                return null;
            }
            List<string> lines = new List<string>(File.ReadAllLines(Name));
            int end;
            int i = FindEntry(lines, section, entry, out end);
            if (i < 0)
            {
                return null;
            }
            string value = lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
            // Quotes around the whole value are dropped, as the Windows profile API does.
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
            {
                value = value.Substring(1, value.Length - 2);
            }
            return value;
        }

        public override void SetValue(string section, string entry, object value)
        {
            Change(value == null ? ProfileChangeType.RemoveEntry : ProfileChangeType.SetValue, section, entry, value);
        }

        public override void RemoveEntry(string section, string entry)
        {
            Change(ProfileChangeType.RemoveEntry, section, entry, null);
        }

        private void Change(ProfileChangeType changeType, string section, string entry, object value)
        {
            VerifyNotReadOnly();
            VerifyName();
            if (!RaiseChangeEvent(true, changeType, section, entry, value))
            {
                return;
            }
            List<string> lines = File.Exists(Name) ? new List<string>(File.ReadAllLines(Name)) : new List<string>();
            int end;
            int i = FindEntry(lines, section, entry, out end);
            string line = entry + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value == null)
            {
                if (i < 0)
                {
                    return;
                }
                lines.RemoveAt(i);
            }
            else if (i >= 0)
            {
                lines[i] = line;
            }
            else if (end >= 0)
            {
                lines.Insert(end, line);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            File.WriteAllLines(Name, lines);
            RaiseChangeEvent(false, changeType, section, entry, value);
        }

        /// <summary>
        /// Returns the line of the entry in the first matching section, or -1. end is the line
        /// after the section's last non-blank line, or -1 when the section is missing.
        /// </summary>
        private static int FindEntry(List<string> lines, string section, string entry, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    if (inSection)
                    {
                        return -1;
                    }
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        end = i + 1;
                    }
                }
                else if (inSection && text.Length > 0)
                {
                    end = i + 1;
                    int eq = text.IndexOf('=');
                    if (eq > 0 && string.Equals(text.Substring(0, eq).Trim(), entry, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
