// Namespaces that the files of AutoCad/BaseObject without using lines rely on.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using ZwSoft.ZwCAD.DatabaseServices;
global using ZwSoft.ZwCAD.Geometry;
global using lorlaVik.DataStructure;
