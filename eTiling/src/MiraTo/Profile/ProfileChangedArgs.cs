/*
 * Describe a profile change. Changing handlers get ProfileChangingArgs before the write, and
 * Changed handlers get ProfileChangedArgs after it.
 */
using System;

namespace MiraTo.Profile
{
    public class ProfileChangedArgs : EventArgs
    {
        public ProfileChangedArgs(ProfileChangeType changeType, string section, string entry, object value)
        {
            ChangeType = changeType;
            Section = section;
            Entry = entry;
            Value = value;
        }

        public ProfileChangeType ChangeType { get; }
        public string Section { get; }
        public string Entry { get; }
        public object Value { get; }
    }

    public class ProfileChangingArgs : ProfileChangedArgs
    {
        public ProfileChangingArgs(ProfileChangeType changeType, string section, string entry, object value)
            : base(changeType, section, entry, value)
        {
        }

        /// <summary>
        /// A Changing handler sets this to true to stop the change; Ini then writes nothing and
        /// raises no Changed.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
