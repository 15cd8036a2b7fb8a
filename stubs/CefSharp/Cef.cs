// Stand-in for CefSharp's Cef class (CefSharp, Chromium, is Windows-only and not served).
// It is a stand-in: nothing here starts a browser, so Cef is never initialized.
namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized => false;

        public static void Shutdown() { }
    }
}
