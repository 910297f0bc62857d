using System.Windows.Controls;

namespace MainAppDll.Controls
{
    /// <summary>
    /// Where the welcome page shows the target of the next scan.
    /// </summary>
    public partial class ScanTargetControl : UserControl
    {
        public ScanTargetControl()
        {
            InitializeComponent();
        }
    }
}
