/*
 * Turns Blockly XML into Block objects and back. loadBlocksFromXml reads a document whose root is
 * 'xml' (or a single 'block') and hands each top-level block element to BlockFactory.fromXml1,
 * which builds the block with its fields, value and statement inputs and its next chain; no block
 * definitions are needed for this. Each field's isVisibe and isEditable flags are then taken from
 * the field element's 'visible' and 'editable' attributes, true unless they say "false".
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
				Block block = factory.fromXml1(element);
				if (block != null) {
					setFieldFlags(element, block);
					blocks.Add(block);
				}
			}
			return blocks;
		}

		/// <summary>
		/// Walks a block element beside the block built from it: the n-th field element sets the
		/// block's n-th field, value and statement elements lead into their input's block or shadow,
		/// and next into the next block.
		/// </summary>
		private static void setFieldFlags(XmlElement element, Block block) {
			int fieldIndex = 0;
			foreach (XmlNode node in element.ChildNodes) {
				XmlElement child = node as XmlElement;
				if (child == null) {
					continue;
				}
				string name = child.LocalName.ToLower();
				if (name == "field") {
					if (fieldIndex < block.fields.Count) {
						Fields field = block.fields[fieldIndex++];
						field.isVisibe = child.GetAttribute("visible").ToLower() != "false";
						field.isEditable = child.GetAttribute("editable").ToLower() != "false";
					}
				} else if (name == "value" || name == "statement") {
					XmlElement inner = firstElement(child);
					foreach (Block_Inputs input in block.inputs) {
						if (input.name == child.GetAttribute("name") && inner != null) {
							Block target = input.nextBlock != null ? input.nextBlock : input.shadow;
							if (target != null) {
								setFieldFlags(inner, target);
							}
							break;
						}
					}
				} else if (name == "next") {
					XmlElement inner = firstElement(child);
					if (inner != null && block.getNextBlock() != null) {
						setFieldFlags(inner, block.getNextBlock());
					}
				}
			}
		}

		private static XmlElement firstElement(XmlElement parent) {
			foreach (XmlNode node in parent.ChildNodes) {
				if (node is XmlElement) {
					return (XmlElement)node;
				}
			}
			return null;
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
