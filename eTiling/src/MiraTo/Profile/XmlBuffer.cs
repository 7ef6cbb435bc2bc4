using System;
using System.IO;
using System.Xml;

namespace MiraTo.Profile
{
    /// <summary>
    /// Keeps the document of an <see cref="XmlBased"/> profile in memory between reads and
    /// writes; Dispose writes it back if it was changed and ends the buffering. With lockFile the
    /// file stays open, unshared, until then.
    /// </summary>
    public class XmlBuffer : IDisposable
    {
        private XmlBased m_profile;
        private XmlDocument m_doc = new XmlDocument();
        private FileStream m_file;
        internal bool m_needsFlushing;

        internal XmlBuffer(XmlBased profile, bool lockFile)
        {
            m_profile = profile;
            if (lockFile)
            {
                m_file = new FileStream(profile.Name, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                if (m_file.Length > 0)
                {
                    m_doc.Load(m_file);
                }
            }
            else if (File.Exists(profile.Name))
            {
                m_doc.Load(profile.Name);
            }
        }

        public XmlDocument XmlDocument
        {
            get { return m_doc; }
        }

        public void Dispose()
        {
            if (m_profile == null)
            {
                return;
            }
            if (m_needsFlushing)
            {
                using (StreamWriter writer = m_file != null ? new StreamWriter(m_file, m_profile.Encoding)
                    : new StreamWriter(m_profile.Name, false, m_profile.Encoding))
                {
                    if (m_file != null)
                    {
                        m_file.SetLength(0);
                    }
                    m_doc.Save(writer);
                }
            }
            if (m_file != null)
            {
                m_file.Dispose();
            }
            m_profile.m_buffer = null;
            m_profile = null;
        }
    }
}
