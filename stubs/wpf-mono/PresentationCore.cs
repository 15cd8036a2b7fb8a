// Run-time stand-in, under Mono only, for WPF's PresentationCore (Mono ships no WPF). The program is
// compiled against the real reference assemblies; this one only lets Mono load the program's classes
// that hold WPF types in their fields or derive from them (Peca3D's VisualizadorPeca3D, the
// HelixToolkit.Wpf stand-in). Without it Mono marks such a class as broken the first time code
// touches it, and then every class with a field of that type (the probe chart, the registration's
// thickness board) fails to load. WPF does not run: code that uses WPF members still fails where it
// runs, inside the try/catch its callers already have.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class UIElement : Media.Visual { }
    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public struct FontWeight { }
}

namespace System.Windows.Input
{
    public class InputGesture { }
}

namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject { }
    public abstract class Brush { }
    public class FontFamily { }

    // No members: the static colours of VisualizadorPeca3D then fail in its type initializer, so
    // its static members (Aquecer, Preparar, CorDaEscala) throw where they are called, as without
    // this stand-in, instead of starting WPF work on a thread of their own.
    public struct Color { }
}

namespace System.Windows.Media.Media3D
{
    public abstract class Visual3D : DependencyObject { }
    public class ModelVisual3D : Visual3D { }
    public abstract class Model3D { }
    public sealed class Model3DGroup : Model3D { }
    public abstract class Light : Model3D { }
    public sealed class DirectionalLight : Light { }
    public abstract class Material { }
    public abstract class ProjectionCamera { }
    public sealed class Point3DCollection { }
    public struct Point3D { }
    public struct Vector3D { }
}
