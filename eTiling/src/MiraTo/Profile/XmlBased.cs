using System;
using System.IO;
using System.Xml;
using System.Text;

namespace MiraTo.Profile
{
	/// <summary>
	/// Common base class for the XML based profiles <see cref="XmlProfile"/> and <see cref="XmlDescriptor"/>.
	/// </summary>
	/// <remarks>
	/// For more information see <see cref="XmlProfile"/> and <see cref="XmlDescriptor"/>.
	/// </remarks>
	public abstract class XmlBased : Profile
	{
		/// <summary>
		/// While this is non-null, reads and saves go through the buffer instead of the file.
		/// </summary>
		internal XmlBuffer m_buffer;
		private Encoding m_encoding = Encoding.UTF8;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlBased"/> class.
		/// </summary>
		protected XmlBased()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlBased"/> class.
		/// </summary>
		/// <param name="fileName">File to load.</param>
		protected XmlBased(string fileName)
			: base(fileName)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlBased"/> class.
		/// </summary>
		/// <param name="profile">Profile object to clone.</param>
		protected XmlBased(XmlBased profile)
			: base(profile)
		{
			// A clone keeps the source profile's encoding rather than the UTF8 default.
			m_encoding = profile.Encoding;
		}

		/// <summary>
		/// Gets an instance of the <see cref="XmlDocument"/> for the profile.
		/// </summary>
		protected XmlDocument GetXmlDocument()
		{
			// A buffered document takes priority, and the file is not reread.
			if (m_buffer != null)
			{
				return m_buffer.XmlDocument;
			}

			VerifyName();
			// A missing file gives null instead of an exception, so callers must handle a null
			// document.
			if (!File.Exists(Name))
				return null;
			XmlDocument doc = new XmlDocument();
			doc.Load(Name);
			return doc;
		}

		/// <summary>
		/// Saves the specified XML document.
		/// </summary>
		/// <param name="doc">Document to save.</param>
		protected void Save(XmlDocument doc)
		{
			// With a buffer, nothing is written here and doc is ignored; the buffer is only
			// flagged as needing flushing.
			if (m_buffer != null)
			{
				m_buffer.m_needsFlushing = true;
				return;
			}
			doc.Save(Name);
		}

		/// <summary>
		/// Gets an instance of the <see cref="XmlBuffer"/> class associated with this profile.
		/// </summary>
		/// <param name="lockFile">True to lock the file for the buffer, otherwise false.</param>
		public XmlBuffer Buffer(bool lockFile)
		{
			// The buffer is created only once, so lockFile has no effect on later calls; for
			// example, Buffer(false) after Buffer() returns the locking buffer.
			if (m_buffer == null)
			{
				m_buffer = new XmlBuffer(this, lockFile);
			}
			return m_buffer;
		}

		/// <summary>
		/// Gets an instance of the <see cref="XmlBuffer"/> class associated with this profile.
		/// </summary>
		public XmlBuffer Buffer()
		{
			return Buffer(true);
		}

		/// <summary>
		/// Gets a value indicating whether the profile is currently using buffering.
		/// </summary>
		public bool Buffering
		{
			get { return m_buffer != null; }
		}

		/// <summary>
		/// Gets or sets a value indicating what encoding to use when saving <see cref="XmlProfile"/> or <see cref="XmlDescriptor"/> documents, 
		/// default is <see cref="Encoding.UTF8"/>.
		/// </summary>
		/// <remarks>
		/// For example use Encoding.Unicode to save it as a unicode-file.
		/// </remarks>
		public Encoding Encoding
		{
			get { return m_encoding; }
			set
			{
				VerifyNotReadOnly();

				// Setting the same encoding returns before any change event is raised.
				if (m_encoding == value)
					return;

				// When the pre-change event returns false, the encoding stays unchanged and no
				// post-change event is raised.
				if (!RaiseChangeEvent(true, ProfileChangeType.Other, null, "Encoding", value))
					return;

				m_encoding = value;

				RaiseChangeEvent(false, ProfileChangeType.Other, null, "Encoding", value);
			}
		}
	}
}
