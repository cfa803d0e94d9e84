// Stand-in for the Extended WPF Toolkit (assembly Xceed.Wpf.Toolkit), which the installer names only to record
// its assembly's name. The package is not served here; this holds just the one class the installer names.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class PropertyGrid
    {
    }
}
