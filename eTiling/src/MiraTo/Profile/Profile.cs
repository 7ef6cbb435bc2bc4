using System;
using System.Globalization;

namespace MiraTo.Profile
{
    /// <summary>
    /// Base of the profiles: values stored by section and entry in the file named by
    /// <see cref="Name"/>. The typed GetValue returns the default when the entry is missing or
    /// cannot be converted.
    /// </summary>
    public abstract class Profile
    {
        private string m_name;

        public event ProfileChangingHandler Changing;
        public event ProfileChangedHandler Changed;

        protected Profile()
        {
        }

        protected Profile(string name)
        {
            m_name = name;
        }

        protected Profile(Profile profile)
        {
            m_name = profile.m_name;
            ReadOnly = profile.ReadOnly;
        }

        public string Name
        {
            get { return m_name; }
        }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// Returns the stored text of the entry, or null when it is missing.
        /// </summary>
        public abstract object GetValue(string section, string entry);

        /// <summary>
        /// Stores the value as text; a null value removes the entry.
        /// </summary>
        public abstract void SetValue(string section, string entry, object value);

        public abstract void RemoveEntry(string section, string entry);

        public string GetValue(string section, string entry, string defaultValue)
        {
            return GetValue<string>(section, entry, defaultValue);
        }

        public T GetValue<T>(string section, string entry, T defaultValue)
        {
            object value = GetValue(section, entry);
            if (value == null)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            string text = value.ToString().Trim();
            try
            {
                Type type = typeof(T);
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text, true);
                }
                if (type == typeof(bool))
                {
                    bool b;
                    // Files also hold booleans as numbers (0 = false).
                    return (T)(object)(bool.TryParse(text, out b) ? b : double.Parse(text, CultureInfo.InvariantCulture) != 0);
                }
                return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        protected void VerifyName()
        {
            if (string.IsNullOrEmpty(m_name))
            {
                throw new InvalidOperationException("The profile has no file name.");
            }
        }

        protected void VerifyNotReadOnly()
        {
            if (ReadOnly)
            {
                throw new InvalidOperationException("The profile is read-only.");
            }
        }

        /// <summary>
        /// Raises Changing (changing true) or Changed; returns false when a Changing handler
        /// cancelled the change.
        /// </summary>
        protected bool RaiseChangeEvent(bool changing, ProfileChangeType changeType, string section, string entry, object value)
        {
            if (changing)
            {
                if (Changing == null)
                {
                    return true;
                }
                ProfileChangingArgs e = new ProfileChangingArgs(changeType, section, entry, value);
                Changing(this, e);
                return !e.Cancel;
            }
            if (Changed != null)
            {
                Changed(this, new ProfileChangedArgs(changeType, section, entry, value));
            }
            return true;
        }
    }
}
