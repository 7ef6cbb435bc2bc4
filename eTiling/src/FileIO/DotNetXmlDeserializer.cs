/*
 * Reads values from an XML file by walking only direct child elements and matching their qualified
 * names literally, prefix included. The file constructor targets the root's "Value" child.
 * GetProperty searches the current target's key/value pairs for a key text and wraps the match in
 * a new instance, so calls chain down nested properties. GetValue and GetMemberValue then read
 * inner text, and their int overloads parse it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace eTiling.FileIO
{
	/// <summary>
	/// .Net Framework生成のXMLデシリアライザ
	/// </summary>
	internal class DotNetXmlDeserializer
	{
		/// <summary>
		/// These are compared with XmlNode.Name, so a file that binds the same namespaces to other
		/// prefixes will not match.
		/// </summary>
		private const string TagName_ClassValue = "Value";
		private const string TagName_Property = "a:KeyValueOfstringanyType";
		private const string TagName_PropertyName = "a:Key";
		private const string TagName_PropertyValue = "a:Value";

		private XmlNode targetNode;

		/// <summary>
		/// ファイルを与えてインスタンスを初期化する
		/// </summary>
		/// <param name="file"></param>
		public DotNetXmlDeserializer(string file)
		{
			var doc = new XmlDocument();
			// With no resolver, Load does not resolve external resources the file refers to.
			doc.XmlResolver = null;
			doc.Load(file);

			var children = doc.DocumentElement.ChildNodes;

			// 1. メタデータ

			// 2. セーブされた型名

			// 3. ディシリアライズ対象
			targetNode = SelectSingleNode(doc.DocumentElement, TagName_ClassValue);
		}

		private DotNetXmlDeserializer(XmlNode node)
		{
			targetNode = node;
		}

		/// <summary>
		/// targetNodeから指定したプロパティを取得する
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns>取得できない場合はnull</returns>
		public DotNetXmlDeserializer GetProperty(string propertyName)
		{
			var propertyNodes = SelectNodes(targetNode, TagName_Property);
			foreach(var node in propertyNodes)
			{
				var name = SelectSingleNode(node, TagName_PropertyName);
				if(name != null && name.InnerText == propertyName)
				{
					var valueNode = SelectSingleNode(node, TagName_PropertyValue);
					if(valueNode == null)
					{
						return null;
					}

					// A value that holds its own "Value" element is unwrapped one level; otherwise
					// the a:Value node itself becomes the new target.
					return new DotNetXmlDeserializer(SelectSingleNode(valueNode, TagName_ClassValue) ?? valueNode);
				}
			}

			return null;
		}

		public string GetValue()
		{
			return targetNode.InnerText;
		}

		public bool GetValue(ref int value)
		{
			return Int32.TryParse(GetValue(), out value);
		}

		/// <summary>
		/// 指定したメンバ変数を取得する
		/// </summary>
		/// <param name="memberName"></param>
		/// <returns></returns>
		public string GetMemberValue(string memberName)
		{
			var tagName = string.Format("b:{0}", memberName);

			var node = SelectSingleNode(targetNode, tagName);
			if(node == null)
				return null;

			return node.InnerText;
		}

		/// <summary>
		/// 指定したメンバ変数を取得する
		/// </summary>
		/// <param name="memberName"></param>
		/// <returns></returns>
		public bool GetMemberValue(string memberName, ref int value)
		{
			var valueStr = GetMemberValue(memberName);
			if(valueStr == null)
				return false;
			// An absent member leaves value untouched, while a failed TryParse sets it to 0; both
			// return false.
			return Int32.TryParse(valueStr, out value);
		}

		private static List<XmlNode> SelectNodes(XmlNode pNode, string name)
		{
			var nodes = new List<XmlNode>();
			var children = pNode.ChildNodes;
			foreach(XmlNode node in children)
			{
				if(node.Name == name)
					nodes.Add(node);
			}
			return nodes;
		}

		private static XmlNode SelectSingleNode(XmlNode pNode, string name)
		{
			var children = pNode.ChildNodes;
			foreach(XmlNode node in children)
			{
				if(node.Name == name)
					return node;
			}
			return null;
		}
	}
}
