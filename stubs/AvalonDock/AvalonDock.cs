// Stand-in for Dirkster.AvalonDock (docking panes for WPF; not served here). Only the layout model
// frmDispositivoDisponivel builds (root, panels, panes, anchorables, documents) and a manager that
// holds it. It docks nothing: WPF does not run under Mono.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public class DockingManager : Control
    {
        public Layout.LayoutRoot Layout { get; set; }
    }
}

namespace AvalonDock.Layout
{
    public class LayoutRoot
    {
        public LayoutPanel RootPanel { get; set; }
    }

    public class LayoutPanel
    {
        public Orientation Orientation { get; set; }

        public Collection<object> Children { get; } = new Collection<object>();
    }

    public class LayoutAnchorablePane
    {
        public GridLength DockWidth { get; set; }

        public GridLength DockHeight { get; set; }

        public Collection<LayoutAnchorable> Children { get; } = new Collection<LayoutAnchorable>();
    }

    public class LayoutDocumentPane
    {
        public Collection<LayoutDocument> Children { get; } = new Collection<LayoutDocument>();
    }

    public class LayoutContent
    {
        public string Title { get; set; }

        public bool CanClose { get; set; }

        public object Content { get; set; }
    }

    public class LayoutAnchorable : LayoutContent
    {
        public bool CanHide { get; set; }
    }

    public class LayoutDocument : LayoutContent
    {
    }
}
