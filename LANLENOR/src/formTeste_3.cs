/*
 * A form that shows a WebView2 control with a fixed web address as its source, and starts the
 * control's browser core right after building its components.
 */
using System;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace LANLENOR
{
    public partial class formTeste_3 : Form
    {
        public formTeste_3()
        {
            InitializeComponent();

            webView21.Source = new Uri("https://www.youtube.com/embed/9GtXiCAe0Vw");

            InitializeWebViewAsync();

        }

        private async System.Threading.Tasks.Task InitializeWebViewAsync()
        {
            // Garante que o CoreWebView2 está inicializado
            await webView21.EnsureCoreWebView2Async();


        }
    }
}
