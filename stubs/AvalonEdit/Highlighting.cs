// Stand-in for AvalonEdit's highlighting loader, which the package source here does not serve:
// it reads an XSHD definition and keeps its name; the stand-in editor draws no colours.
using System.IO;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingDefinition
    {
        public HighlightingDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public sealed class HighlightingManager
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        private const string Namespace = "http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008";

        /// <summary>
        /// Reads the whole definition, so malformed XML throws, and refuses a root other than
        /// SyntaxDefinition.
        /// </summary>
        public static HighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            XmlDocument document = new XmlDocument();
            document.Load(reader);
            XmlElement root = document.DocumentElement;
            if (root.LocalName != "SyntaxDefinition" || root.NamespaceURI != Namespace)
            {
                throw new InvalidDataException("Not an XSHD syntax definition: " + root.Name);
            }
            return new HighlightingDefinition(root.GetAttribute("name"));
        }
    }
}
