// Sample plug-in for the VinaCAD loader example: make-bundles.sh builds it as Sample.Tools 1.0,
// Sample.Tools 2.0 (with -define:V2) and Sample.Draw 1.0.
using System.Reflection;
using Teigha.Runtime;

#if V2
[assembly: AssemblyVersion("2.0.0.0")]
#else
[assembly: AssemblyVersion("1.0.0.0")]
#endif

public class SamplePlugin : IExtensionApplication
{
    public void Initialize() { }

    public void Terminate() { }
}
