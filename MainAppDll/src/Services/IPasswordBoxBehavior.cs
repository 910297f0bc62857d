/*
 * Produces a password as a SecureString through a single Execute call.
 */
using System.Security;

namespace MainAppDll.Services
{
    public interface IPasswordBoxBehavior
    {
        SecureString Execute();
    }
}
