// Stand-in for _8SIM.MainWindow, the main window (WPF) of 8SIM, a separate program that is not in
// this repository. LANLENOR's menu item for it is switched off for good (frmPrincipal
// f_AplicarPermissoesMenu, tsmi8SIM), so this empty window is never shown.
namespace _8SIM
{
    public class MainWindow : System.Windows.Window
    {
    }
}
