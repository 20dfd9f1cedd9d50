// Stand-in for the Android app and robot: running and comparing the block programs of code 75.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Android
{
    /// <summary>
    /// A program as the game writes it: &lt;xml&gt;&lt;block type=".."&gt;&lt;field name=".."&gt;value&lt;/field&gt;
    /// &lt;value|statement name=".."&gt;&lt;block|shadow ..&gt;&lt;/..&gt;&lt;next&gt;&lt;block ..&gt;&lt;/next&gt;&lt;/block&gt;&lt;/xml&gt;.
    /// </summary>
    public static class RobotProgram
    {
        const int MaxRepeat = 100;

        /// <summary>The top-level blocks of the XML text, in order.</summary>
        public static List<XmlElement> TopBlocks(string xml)
        {
            XmlDocument doc = new XmlDocument();
            xml = (xml ?? "").Trim().TrimStart('\uFEFF');
            if (xml.StartsWith("<?xml"))
                xml = xml.Substring(xml.IndexOf("?>") + 2);
            doc.LoadXml("<program>" + xml + "</program>");
            List<XmlElement> blocks = new List<XmlElement>();
            Collect(doc.DocumentElement, blocks);
            return blocks;
        }

        static void Collect(XmlElement parent, List<XmlElement> blocks)
        {
            foreach (XmlElement child in parent.ChildNodes.OfType<XmlElement>())
            {
                if (IsBlock(child)) blocks.Add(child);
                else Collect(child, blocks);
            }
        }

        static bool IsBlock(XmlElement e) { return e.LocalName == "block" || e.LocalName == "shadow"; }

        static IEnumerable<XmlElement> Children(XmlElement e, string name)
        {
            return e.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == name);
        }

        static XmlElement InnerBlock(XmlElement e)
        {
            return e.ChildNodes.OfType<XmlElement>().FirstOrDefault(IsBlock);
        }

        /// <summary>What the robot does, one line per block run, repeats unrolled.</summary>
        public static List<string> Run(string xml)
        {
            List<string> actions = new List<string>();
            foreach (XmlElement block in TopBlocks(xml))
                RunChain(block, "", actions);
            return actions;
        }

        static void RunChain(XmlElement block, string indent, List<string> actions)
        {
            for (; block != null; block = Children(block, "next").Select(InnerBlock).FirstOrDefault())
            {
                string fields = string.Join(" ", Children(block, "field").Select(f => f.GetAttribute("name") + "=" + f.InnerText.Trim()));
                List<XmlElement> statements = Children(block, "statement").ToList();
                int times = statements.Count > 0 ? RepeatCount(block) : 1;
                actions.Add(indent + block.GetAttribute("type") + (fields == "" ? "" : " " + fields) + (statements.Count > 0 ? " (" + times + " times)" : ""));
                for (int i = 0; i < times; i++)
                    foreach (XmlElement statement in statements)
                        RunChain(InnerBlock(statement), indent + "  ", actions);
            }
        }

        /// <summary>The number in a TIMES field, or else in the first field of a value input's block.</summary>
        static int RepeatCount(XmlElement block)
        {
            string text = Children(block, "field").Where(f => f.GetAttribute("name") == "TIMES").Select(f => f.InnerText).FirstOrDefault();
            if (text == null)
                text = Children(block, "value").Select(InnerBlock).Where(b => b != null)
                    .SelectMany(b => Children(b, "field")).Select(f => f.InnerText).FirstOrDefault();
            return int.TryParse((text ?? "").Trim(), out int n) ? Math.Clamp(n, 0, MaxRepeat) : 1;
        }

        /// <summary>Block types, field names and values and input nesting in order; ids, positions and other attributes left out.</summary>
        public static List<string> Shape(string xml)
        {
            List<string> shape = new List<string>();
            foreach (XmlElement block in TopBlocks(xml))
                AddShape(block, shape);
            return shape;
        }

        static void AddShape(XmlElement block, List<string> shape)
        {
            shape.Add("block " + block.GetAttribute("type"));
            foreach (XmlElement child in block.ChildNodes.OfType<XmlElement>())
            {
                if (child.LocalName == "field")
                    shape.Add("field " + child.GetAttribute("name") + "=" + child.InnerText.Trim());
                else if (child.LocalName == "value" || child.LocalName == "statement" || child.LocalName == "next")
                {
                    shape.Add(child.LocalName + " " + child.GetAttribute("name") + " {");
                    XmlElement inner = InnerBlock(child);
                    if (inner != null) AddShape(inner, shape);
                    shape.Add("}");
                }
            }
        }

        /// <summary>True when both programs parse and have the same shape.</summary>
        public static bool SameProgram(string program, string solution)
        {
            try
            {
                return Shape(program).SequenceEqual(Shape(solution));
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
