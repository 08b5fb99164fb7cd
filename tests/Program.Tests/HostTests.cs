using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;

namespace Program.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostRunsTypedCommandsAndTheirPrompts()
        {
            string output = HostScript.Run("PLINE\n0,0\n10,0\nB\n1\n10,10\n0,10\nC\nLIST\n");

            Assert.Contains("Loaded TraceBoundary", output);
            Assert.Contains("LWPOLYLINE", output);
            using (var tr = HostScript.Drawing.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(HostScript.Drawing.CurrentSpaceId, OpenMode.ForRead);
                var pl = (Polyline)tr.GetObject(space.Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.True(pl.Closed);
                Assert.Equal(100 + System.Math.PI * 12.5, pl.Area, 6);
            }
        }
    }
}
