/*
 * Shows a wait indicator, optionally with a title and message, and later hides it.
 */
namespace MainAppDll.Services
{
    public interface IWaitIndicatorService
    {
        void Show();

        void Show(string title, string message);

        void Hide();
    }
}
