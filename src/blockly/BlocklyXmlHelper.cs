/*
 * Turns Blockly XML into Block objects and back. loadBlocksFromXml reads a document whose root is
 * 'xml' (or a single 'block') and hands each top-level block element to BlockFactory.fromXml,
 * which builds the block with its fields, value and statement inputs and its next chain; no block
 * definitions are needed for this.
 * writeToXmlImpl writes the given root blocks inside one 'xml' element through Block.serialize
 * and keeps the text in XMLstring.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace blockly {
	public class BlocklyXmlHelper {
		private static BlocklyXmlHelper mInstance;

		/// <summary>
		/// The XML written by the last writeToXmlImpl call.
		/// </summary>
		public static string XMLstring;

		public static BlocklyXmlHelper Instance {
			get {
				if (mInstance == null) {
					mInstance = new BlocklyXmlHelper();
				}
				return mInstance;
			}
		}

		public BlocklyXmlHelper() {
		}

		/// <summary>
		/// Returns the top-level blocks in document order; empty or blank text gives an empty list.
		/// </summary>
		public List<Block> loadBlocksFromXml(string xml) {
			List<Block> blocks = new List<Block>();
			if (string.IsNullOrEmpty(xml) || xml.Trim().Length == 0) {
				return blocks;
			}
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			XmlElement root = doc.DocumentElement;
			List<XmlElement> tops = new List<XmlElement>();
			if (root.LocalName.ToLower() == "block") {
				tops.Add(root);
			} else {
				foreach (XmlNode node in root.ChildNodes) {
					if (node is XmlElement && node.LocalName.ToLower() == "block") {
						tops.Add((XmlElement)node);
					}
				}
			}
			BlockFactory factory = new BlockFactory();
			foreach (XmlElement element in tops) {
				Block block = factory.fromXml(element);
				if (block != null) {
					blocks.Add(block);
				}
			}
			return blocks;
		}

		/// <summary>
		/// Writes '&lt;xml&gt;' holding each block's serialized chain, in list order, into XMLstring.
		/// </summary>
		public static void writeToXmlImpl(List<Block> blocks) {
			StringBuilder text = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(text, settings)) {
				writer.WriteStartElement("xml");
				if (blocks != null) {
					foreach (Block block in blocks) {
						if (block != null) {
							block.serialize(writer, true);
						}
					}
				}
				writer.WriteEndElement();
			}
			XMLstring = text.ToString();
		}
	}
}
