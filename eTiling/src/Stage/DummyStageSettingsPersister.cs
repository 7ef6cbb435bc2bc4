/*
 * Stores and restores named DummyStageSettings presets in one XML file in the application data
 * folder. Each preset is a data element under the root, whose name attribute holds the preset name
 * and whose text holds the preset serialized by XmlSerializer as an XML string. Load and Save both
 * find that element through FindDataNode, so a preset saved under a name is read back by Load with
 * the same name. Both methods swallow every exception: Load then returns the default ranges, and
 * Save simply returns.
 */
using System.Text;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace eTiling.Stage {
	static class DummyStageSettingsPersister {

		#region File path

		private static string GetFilePath() {
			return ApplicationSetting.CombineAppDataFolder("DummyStageSettings.xml");
		}

		#endregion

		/// <summary>
		/// Scans every data element anywhere in the document and returns the first whose name
		/// attribute equals the key, with a null name matched as an empty string; if names repeat,
		/// later elements are never reached.
		/// </summary>
		private static XmlNode FindDataNode(XmlDocument document, string name) {
			string key = name ?? "";
			foreach(XmlNode node in document.SelectNodes("//data")) {
				XmlAttribute attr = (node.Attributes != null) ? node.Attributes["name"] : null;
				if(attr != null && attr.Value == key) { return node; }
			}
			return null;
		}

		#region ユーザの設定

		public static DummyStageSettings Load(string name) {
			DummyStageSettings settings = new DummyStageSettings();
			settings.Name = name;

			string fileName = GetFilePath();
			if(!File.Exists(fileName)) { return settings; }

			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;

			try {
				document.Load(fileName);
				XmlNode dataNode = FindDataNode(document, name);

				if(dataNode == null) { return settings; }


				// InnerText unescapes the stored text back into the serialized XML; the Name of
				// the result comes from that XML, not from the name argument.
				using(StringReader sr = new StringReader(dataNode.InnerText)) {
					XmlSerializer serializer =
						new XmlSerializer(typeof(DummyStageSettings));

					// XmlSerializer から UserSettings のインスタンスをデシリアライズする
					settings = (DummyStageSettings)serializer.Deserialize((TextReader)sr);
				}
			} catch {
			}

			return settings;
		}

		public static void Save(DummyStageSettings settings) {
			try {
				string fileName = GetFilePath();

				XmlDocument document = new XmlDocument();
				document.XmlResolver = null;

				if(File.Exists(fileName)) {
					document.Load(fileName);
				} else {
					document.AppendChild(document.CreateElement("root"));
				}

				XmlNode dataNode = FindDataNode(document, settings.Name);
				if(dataNode == null) {
					dataNode = document.CreateElement("data");
					((XmlElement)dataNode).SetAttribute("name", settings.Name);
					document.DocumentElement.AppendChild(dataNode);
				}

				StringBuilder builder = new StringBuilder();
				// stringWriter にシリアライズの結果を書き込み、アプリケーション用の設定ファイルに書き込み対象とする
				using(StringWriter stringWriter = new StringWriter(builder)) {
					// XmlSerializer を用い、USerSettingsをシリアル化する
					XmlSerializer serializer =
							new XmlSerializer(typeof(DummyStageSettings));

					// 現在のユーザ固有の設定を保持する、stringWriter に書き込む
					serializer.Serialize((TextWriter)stringWriter, settings);
				}

				dataNode.InnerText = builder.ToString();

				document.Save(fileName);
			} catch {
			}
		}

		#endregion
	}
}
