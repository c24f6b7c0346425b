// Stand-in for Org.Mentalis.Utilities.WindowsController: nothing on this machine is ever shut
// down, restarted or logged off; DoNothing does nothing, as on Windows.
namespace Org.Mentalis.Utilities
{
    public enum RestartOptions { DoNothing }

    public static class WindowsController
    {
        public static void ExitWindows(RestartOptions how, bool force)
        {
        }
    }
}
