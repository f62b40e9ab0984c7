// Replaces the outside library clUtils (clUtils.xml): a small working stand-in with only the members RalleTo calls.
using System.Linq;
using System.Xml.Linq;

namespace clUtils.xml
{
    public class XmlReader
    {
        /// <summary>
        /// XMLファイルを読み込み、ルート要素を返します。
        /// </summary>
        public XmlNode LoadFromFile(string path)
        {
            return new XmlNode(XDocument.Load(path).Root);
        }
    }

    public class XmlNode
    {
        private readonly XElement _element;

        public XmlNode(XElement element)
        {
            _element = element;
            Attributes = new XmlAttributes(element);
        }

        public string Text => _element.Value;

        public XmlAttributes Attributes { get; }

        /// <summary>
        /// 子要素名をたどった先の最初の要素。ない場合は null
        /// </summary>
        public XmlNode FindNode(params string[] names)
        {
            return FindNodes(names).FirstOrDefault();
        }

        /// <summary>
        /// 子要素名をたどった先のすべての要素
        /// </summary>
        public XmlNode[] FindNodes(params string[] names)
        {
            var elements = new[] { _element }.AsEnumerable();
            foreach (var name in names)
            {
                elements = elements.Elements(name);
            }
            return elements.Select(e => new XmlNode(e)).ToArray();
        }
    }

    public class XmlAttributes
    {
        private readonly XElement _element;

        public XmlAttributes(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// 属性値。属性がない場合は null
        /// </summary>
        public string this[string name] => _element.Attribute(name)?.Value;
    }
}
