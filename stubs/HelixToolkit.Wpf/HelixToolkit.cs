// Compile stand-in for HelixToolkit.Wpf (not served here): only the members VisualizadorPeca3D (Peca3D)
// names. WPF does not run under Mono, so nothing here draws or computes; the 3D viewer that uses it is
// created inside try/catch by its screens, which open and do their other jobs without it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public enum CameraRotationMode { Turntable, Turnball, Trackball }

    public class HelixViewport3D : Control
    {
        public ObservableCollection<Visual3D> Children { get; } = new ObservableCollection<Visual3D>();
        public Model3DGroup Lights { get; } = new Model3DGroup();
        public Viewport3D Viewport { get; } = new Viewport3D();
        public ProjectionCamera Camera { get; set; } = new PerspectiveCamera();
        public CameraController CameraController { get; } = new CameraController();
        /// <summary>
        /// Never raised in this stub, unlike HelixToolkit's viewport, which raises it whenever the
        /// camera changes.
        /// </summary>
        public event RoutedEventHandler CameraChanged;
        public CameraRotationMode CameraRotationMode { get; set; }
        public bool ShowViewCube { get; set; }
        public bool ShowCoordinateSystem { get; set; }
        public double CoordinateSystemWidth { get; set; }
        public double CoordinateSystemHeight { get; set; }
        public HorizontalAlignment CoordinateSystemHorizontalPosition { get; set; }
        public VerticalAlignment CoordinateSystemVerticalPosition { get; set; }
        public Brush CoordinateSystemLabelForeground { get; set; }
        public bool ShowCameraInfo { get; set; }
        public bool ShowFrameRate { get; set; }
        public bool ShowTriangleCountInfo { get; set; }
        public bool IsHeadLightEnabled { get; set; }
        public bool ZoomExtentsWhenLoaded { get; set; }
        public bool ZoomAroundMouseDownPoint { get; set; }
        public bool RotateAroundMouseDownPoint { get; set; }
        public Vector3D ModelUpDirection { get; set; }
        public bool InfiniteSpin { get; set; }
        public bool IsInertiaEnabled { get; set; }
        public InputGesture RotateGesture { get; set; }
        public InputGesture PanGesture { get; set; }
        public InputGesture PanGesture2 { get; set; }
        public InputGesture ZoomGesture { get; set; }
        public InputGesture ResetCameraGesture { get; set; }
    }

    public class CameraController
    {
        /// <summary>
        /// Both bodies are empty here, so nothing spins or turns, unlike HelixToolkit's controller,
        /// which moves the viewport's camera.
        /// </summary>
        public void StartSpin(Vector speed, Point position, Point3D aroundPoint) { }
        public void AddRotateForce(double dx, double dy) { }
    }

    public class SphereVisual3D : ModelVisual3D
    {
        public Point3D Center { get; set; }
        public double Radius { get; set; }
        public int ThetaDiv { get; set; }
        public int PhiDiv { get; set; }
        public Material Material { get; set; }
    }

    public class LinesVisual3D : ModelVisual3D
    {
        public Color Color { get; set; }
        public double Thickness { get; set; }
        public Point3DCollection Points { get; set; }
    }

    public class BillboardTextVisual3D : ModelVisual3D
    {
        public string Text { get; set; }
        public Point3D Position { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public double DepthOffset { get; set; }
    }

    public static class Viewport3DHelper
    {
        public sealed class HitResult
        {
            public Visual3D Visual { get; set; }
            public Point3D Position { get; set; }
        }

        public static Point Point3DtoPoint2D(Viewport3D viewport, Point3D point)
        {
            // Always (NaN, NaN) in this stub, unlike HelixToolkit, which projects the 3D point
            // into the viewport's 2D coordinates.
            return new Point(double.NaN, double.NaN);
        }

        public static IList<HitResult> FindHits(Viewport3D viewport, Point position)
        {
            // Always an empty list in this stub, unlike HelixToolkit, which hit-tests the
            // viewport's visuals at that position.
            return new List<HitResult>();
        }
    }
}
