// Run-time stand-in, under Mono only, for WPF's WindowsFormsIntegration: the ElementHost type that
// Peca3D's VisualizadorPeca3D holds in a field, so that it loads (see PresentationCore.cs).
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control { }
}
