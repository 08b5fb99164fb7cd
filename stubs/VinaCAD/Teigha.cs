// Stand-in for VinaCAD's .NET API (Teigha.DatabaseServices, Teigha.Runtime): the working drawing
// and the interface of a loadable plug-in.
namespace Teigha.DatabaseServices
{
    /// <summary>An open drawing; the loader only asks whether one exists.</summary>
    public class Database
    {
        internal Database() { }
    }

    public static class HostApplicationServices
    {
        /// <summary>Null until the host opens the first drawing.</summary>
        public static Database WorkingDatabase { get; set; }
    }
}

namespace Teigha.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
