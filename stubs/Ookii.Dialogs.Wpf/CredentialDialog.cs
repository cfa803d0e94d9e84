// Stand-in for Ookii.Dialogs.Wpf (assembly Ookii.Dialogs.Wpf), which the installer names only to record its
// assembly's name. The package is not served here; this holds just the one class the installer names.
namespace Ookii.Dialogs.Wpf
{
    public class CredentialDialog
    {
    }
}
