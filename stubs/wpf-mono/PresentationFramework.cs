// Run-time stand-in, under Mono only, for WPF's PresentationFramework: the types the program's
// classes hold in fields or derive from, so that they load (see PresentationCore.cs).
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement { }
    public struct Thickness { }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }
    public class Viewport3D : FrameworkElement { }
}
