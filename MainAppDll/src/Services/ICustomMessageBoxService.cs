/*
 * Shows a message box and returns the Windows Forms DialogResult the user chose.
 */
using System.Windows.Forms;

namespace MainAppDll.Services
{
    public interface ICustomMessageBoxService
    {
        DialogResult Show();
    }
}
