using System;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// 扩展测量坐标点的数据
    /// </summary>
    public class lhPoint
    {
        /// <summary>
        /// 构造坐标点
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="name"></param>
        /// <param name="fcode"></param>
        /// <param name="stt"></param>
        /// <param name="location"></param>
        public lhPoint(Point3d pt, string name, string fcode = "", string stt = "", string location = "")
        {
            this.Position = pt;
            // X, Y and Z are copied once from pt. Setting Position later does not update them, and
            // setting them does not move Position.
            this.X = Position.X;
            this.Y = Position.Y;
            this.Z = Position.Z;
            // ID is not set here and stays Guid.Empty until assigned.
            this.Name = name; //名称
            this.FCODE = fcode;
            this.STT = stt;
            this.Location = location;
        }

        /// <summary> 
        /// 内部属性的设置/读出 
        /// 获取或设置X值 
        /// </summary> 
        public double X { get; set; }

        /// <summary>
        /// 获取或设置Y
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 获取或设置Z
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// 获取或设置ID
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// 获取或设置名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取或设置点编码
        /// </summary>
        public string STT { get; set; }

        /// <summary>
        /// 获取或设置属性
        /// </summary>
        public string FCODE { get; set; }

        /// <summary>
        /// 获取或设置位置
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// 获取或设置位置
        /// </summary>
        public Point3d Position { get; set; }
    }
}
