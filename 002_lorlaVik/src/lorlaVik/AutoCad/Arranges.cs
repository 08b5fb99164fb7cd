/*
 * Computes insertion points for laying items out in a grid and packs a list into a two-dimensional
 * array. The grid methods split a running index into repeated blocks of rows × cols cells. Inside
 * a block, cells fill left to right and then downward. Each later block is shifted by a fixed
 * offset along Y, along X or along a vector. Every result has Z set to 0, whatever the Z of the
 * base point.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Windows.Data;
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using AcadApp = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace lorlaVik.AutoCad
{
    public static class Arranges
    {

        // arrange rectangle coridate
        public static Point3d CalculateLocation(this Point3d bspt, int index, int rows, int cols, double spacex, double spacey, double blocky)
        {
            // Example: index 7, rows 2, cols 3 gives iblock 1, block i 1, col 1, row 0, so the
            // point is (X + spacex, Y - blocky). If rows or cols is 0, the integer modulo divides
            // by zero and throws.
            int iblock = index % (rows * cols);
            int i = index / (rows * cols);
            int col = iblock % cols;
            int row = iblock / cols;
            return new Point3d(bspt.X + spacex * col,
                               bspt.Y - spacey * row - i * blocky,
            0);
        }

        public static Point3d CalculateLocationX(this Point3d bspt, int index, int rows, int cols, double spacex, double spacey, double blockx)
        {
            int iblock = index % (rows * cols);
            int i = index / (rows * cols);
            int col = iblock % cols;
            int row = iblock / cols;
            // Same split as above, but each later block moves right by blockx instead of down.
            return new Point3d(bspt.X + spacex * col + blockx * i,
                               bspt.Y - spacey * row,
            0);
        }

        public static Point3d CalculateLocation(this Point3d bspt, int index, int rows, int cols, double spacex, double spacey, Vector3d vblock)
        {
            int iblock = index % (rows * cols);
            int i = index / (rows * cols);
            int col = iblock % cols;
            int row = iblock / cols;
            // Later blocks move along vblock, so i = 2 adds twice that vector to the in-block
            // position.
            return new Point3d(bspt.X + spacex * col, bspt.Y - spacey * row, 0) + (double)i * vblock;
        }
        public static T[,] FillArray<T>(this List<T> vs, int col)
        {
            // Row count rounds up, so 7 items with col 3 give a 3 × 3 array; the two unused cells
            // keep default(T), and an empty list gives zero rows.
            var row = Math.Ceiling((double)vs.Count / (double)col);
            EDs.Princ("FillArray: col/row=" + col + "/" + row);
            var res = new T[(int)row, col];
            for (int i = 0; i < vs.Count; i++)
            {
                var ir = Math.Floor((double)i / (double)col);
                // Item i goes to row i / col and column i % col, so with col 3, item 5 lands at
                // [1, 2].
                var ic = i % col;
                res[(int)ir, ic] = vs[i];
            }

            return res;

        }

        public static Point3d CalculateLocation(this Point3d bspt, int index, int rows, int cols, double[] spacex, double[] spacey, double blocky)
        {
            int iblock = index % (rows * cols);
            int i = index / (rows * cols);
            int col = iblock % cols;
            int row = iblock / cols;

            // Column and row offsets are running sums of the earlier spacings: col 2 with spacex
            // {10, 20, 30} gives 30. Take stops early if the array is shorter than the index.
            var sx = spacex.Take(col).Sum();
            var sy = spacey.Take(row).Sum();

            return new Point3d(bspt.X + sx, bspt.Y - sy - i * blocky, 0);
        }
    }

}
