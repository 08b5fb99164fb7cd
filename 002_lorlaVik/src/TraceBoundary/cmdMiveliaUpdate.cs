/*
 * Registers the modal command TBTPUPDATE, which asks the updater to check for a new version now.
 */
using MIVELIA.Updater;
using ZwSoft.ZwCAD.Runtime;

namespace TraceBoundary
{
    /// <summary>Lệnh cập nhật phần mềm TB.</summary>
    public class cmdMiveliaUpdate
    {
        [ZwSoft.ZwCAD.Runtime.CommandMethod("TBTPUPDATE", ZwSoft.ZwCAD.Runtime.CommandFlags.Modal)]
        public void cmd_CheckUpdate() { MiveliaUpdater.CheckNow(); }
    }
}
