/*
 * Declares two data-only structs. Both hold IntPtr handle fields, and the second also holds six
 * int fields. Neither struct has logic, defaults or validation of its own.
 */
using System;

namespace MIVELIA.License.Client.ManagedWrapper
{
    public struct NativeAppInfor
    {
        public IntPtr AppName;

        public IntPtr Kpath;

        public IntPtr Caption;

        public IntPtr Url;

        public IntPtr SubUrl;
    }

    public struct NativeOfflineUser
    {
        public IntPtr MachineId;

        public IntPtr Hdds;

        public IntPtr Name;

        public int Ry;

        public int Rm;

        public int Rd;

        public int Y;

        public int M;

        public int D;
    }
}
