// Stand-in for Microsoft.Web.WebView2 (the Edge browser control; not served here and Windows-only).
// It is a plain control that keeps the values the designer sets; no browser is started, so
// EnsureCoreWebView2Async completes without loading the page at Source.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2 { }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties { }

    public class WebView2 : Control, ISupportInitialize
    {
        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; }
        public double ZoomFactor { get; set; }
        public Uri Source { get; set; }

        public Task EnsureCoreWebView2Async() => Task.CompletedTask;

        public void BeginInit() { }
        public void EndInit() { }
    }
}
