// Stand-in for Fluent.Ribbon (the ribbon control suite for WPF; not served for net48 here). Only the
// types frmDispositivoDisponivel builds, as plain WPF controls: a window, a ribbon with tabs and
// groups, buttons with a header, and a status bar. WPF does not run under Mono.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }

    public class Ribbon : ItemsControl
    {
        public Collection<RibbonTabItem> Tabs { get; } = new Collection<RibbonTabItem>();
    }

    public class RibbonTabItem : HeaderedItemsControl
    {
        public Collection<RibbonGroupBox> Groups { get; } = new Collection<RibbonGroupBox>();
    }

    public class RibbonGroupBox : HeaderedItemsControl
    {
    }

    public struct RibbonControlSizeDefinition
    {
    }

    public class Button : System.Windows.Controls.Button
    {
        public object Header { get { return Content; } set { Content = value; } }

        public RibbonControlSizeDefinition SizeDefinition { get; set; }
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public object Header { get { return Content; } set { Content = value; } }
    }

    public class StatusBar : System.Windows.Controls.Primitives.StatusBar
    {
    }

    public class StatusBarItem : System.Windows.Controls.Primitives.StatusBarItem
    {
    }
}
