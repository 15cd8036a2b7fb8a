// Stand-in for AvalonEdit (ICSharpCode's WPF text editor; not served here). Only what
// frmDispositivoDisponivel sets up: an editor holding its text and options, and the syntax
// definition loaded from XSHD (kept as the parsed XML; nothing is highlighted). WPF does not run
// under Mono.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditorOptions
    {
        public bool HighlightCurrentLine { get; set; }
        public bool ConvertTabsToSpaces { get; set; }
        public int IndentationSize { get; set; }
        public bool EnableHyperlinks { get; set; }
        public bool EnableEmailHyperlinks { get; set; }
        public bool ShowSpaces { get; set; }
        public bool ShowTabs { get; set; }
        public bool ShowEndOfLine { get; set; }
        public bool CutCopyWholeLine { get; set; }
        public bool AllowScrollBelowDocument { get; set; }
    }

    public class TextEditor : Control
    {
        private string mTexto = string.Empty;

        public string Text
        {
            get { return mTexto; }
            set
            {
                mTexto = value ?? string.Empty;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TextChanged;

        public bool ShowLineNumbers { get; set; }
        public bool WordWrap { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public Brush LineNumbersForeground { get; set; }
        public TextEditorOptions Options { get; } = new TextEditorOptions();
        public Editing.TextArea TextArea { get; } = new Editing.TextArea();
        public Highlighting.IHighlightingDefinition SyntaxHighlighting { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    public class Caret
    {
        public Brush CaretBrush { get; set; }
    }

    public class TextArea
    {
        public Rendering.TextView TextView { get; } = new Rendering.TextView();
        public Caret Caret { get; } = new Caret();
        public Brush SelectionBrush { get; set; }
        public Brush SelectionForeground { get; set; }
        public Pen SelectionBorder { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class TextView
    {
        public Brush CurrentLineBackground { get; set; }
        public Pen CurrentLineBorder { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
    }

    public sealed class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>Reads the XSHD document; the definition carries its name.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            XElement raiz = XElement.Load(reader);
            return new Definicao((string)raiz.Attribute("name") ?? string.Empty);
        }

        private sealed class Definicao : IHighlightingDefinition
        {
            public Definicao(string nome) { Name = nome; }

            public string Name { get; }
        }
    }
}
