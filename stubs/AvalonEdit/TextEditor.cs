// Stand-in for AvalonEdit's editor, which the package source here does not serve: a plain
// multi-line TextBox with only the members SqlQuery2Excel calls. It draws no highlighting,
// line numbers or foldings.
using System.Windows.Controls;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextArea = new TextArea();
            Document = new TextDocument();
        }

        public bool ShowLineNumbers { get; set; }

        public HighlightingDefinition SyntaxHighlighting { get; set; }

        public TextArea TextArea { get; private set; }

        public TextDocument Document { get; private set; }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea
    {
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
    }
}

namespace ICSharpCode.AvalonEdit.Folding
{
    public class FoldingManager
    {
        public static FoldingManager Install(TextArea textArea)
        {
            return new FoldingManager();
        }
    }

    public class XmlFoldingStrategy
    {
        /// <summary>
        /// The stand-in editor shows no foldings, so there is nothing to update.
        /// </summary>
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
        }
    }
}
