/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MainAppDll.Controls
{
    /// <summary>
    /// Interakční logika pro WelcomePageControl.xaml
    /// </summary>
    public partial class WelcomePageControl : UserControl
    {
        public WelcomePageControl()
        {
            InitializeComponent();
        }
    }
}
