/*
 * Walks a Blockly XML string and logs each element kind it meets. LoadBlocksFromXml parses with
 * external resolution off and passes each top node to ParseXmlNodes. A block element clones the
 * rectTransform object and recurses into its children. Statement and next elements re-parse their
 * inner XML as a fresh document, so nested stacks are walked recursively; other tags are only
 * printed.
 */
using UnityEngine;
using System.Xml;

public class XmlHelper : MonoBehaviour {
	public RectTransform rectTransform;

	void Start () {
	
	}
	public XmlDocument block=new XmlDocument();
	public void LoadBlocksFromXml(string text){
		XmlDocument doc = new XmlDocument(); 
		doc.XmlResolver = null;
		doc.LoadXml(text);
		foreach (XmlNode child in doc){
			ParseXmlNodes(child, null);
		}
	}

	public TextAsset xmlDoc;

	public void ParseXmlNodes(XmlNode x, Transform parent){
		if (x.Name.ToLower() == "block") {
			
			print ("Block "+ x.ChildNodes.Count);
			ParseChildNodes(x.ChildNodes);
		}
		else if (x.Name.ToLower() == "shadow") {
			print ("Shadow");
		}
		else if (x.Name.ToLower () == "field") {
			print ("field" + x.InnerText);
		} else if (x.Name.ToLower () == "value") {
			print ("value ");
		}
		else if (x.Name.ToLower () == "statement") {
			print ("statement");
			LoadBlocksFromXml (x.InnerXml);
		}
		else if (x.Name.ToLower () == "mutation") {
			print ("mutation");
		}
		else if (x.Name.ToLower () == "next") {
			print ("next");
			LoadBlocksFromXml (x.InnerXml);
		}
	}

	public void GenerateBlock(string block, RectTransform parent){
	}
	public void ParseChildNodes(XmlNodeList child){
		GameObject go=Instantiate(rectTransform.gameObject, null, true) as GameObject;
		for (int i=0;i<child.Count;i++){
					ParseXmlNodes (child.Item (i), go.transform);
			}
	}
}
