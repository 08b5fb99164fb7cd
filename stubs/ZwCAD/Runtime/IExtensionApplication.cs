// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): IExtensionApplication.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
