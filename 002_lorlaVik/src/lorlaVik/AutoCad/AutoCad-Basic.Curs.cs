using System;
using System.ComponentModel;
using lorlaVik.AutoCad.Debug;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Windows.Data;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;


namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Basic library for accessing Ac object model and document database
    /// </summary>
    public static class Curs
    {
        public static void ClearMarkup(this Editor ed)
        {
            MarkupItem.ClearMarkup();
        }

        public static void ClearMarkup()
        {
            MarkupItem.ClearMarkup();
        }

        /// <summary>
        /// Получение ID-имени текущего слоя чертежа
        /// </summary>
        public static ObjectId LayerId => HostApplicationServices.WorkingDatabase.Clayer;

        /// <summary>
        /// Получение ID-имени текущего текстового стиля чертежа
        /// </summary>
        public static ObjectId TextStyleId => HostApplicationServices.WorkingDatabase.Textstyle;

        /// <summary>
        /// Получение ID-имени текущего стиля размера чертежа
        /// </summary>
        public static ObjectId DimStyleId => HostApplicationServices.WorkingDatabase.Dimstyle;

        /// <summary>
        /// Запуск транзакции
        /// </summary>
        /// <param name="db">База, для которай запустить транзакцию<para>null - текущая база чертежа</para></param>
        public static Transaction StartTransaction(this Database db)
        {
            // The caller owns the returned transaction and must commit and dispose it. Objects
            // opened through it are valid only until then.
            return (db ?? HostApplicationServices.WorkingDatabase).TransactionManager.StartTransaction();
        }

        /// <summary>
        /// Запуск транзакции
        /// </summary>
        /// <param name="db">База, для которай запустить транзакцию<para>null - текущая база чертежа</para></param>
        public static Transaction Start(Database db = null)
        {
            return (db ?? HostApplicationServices.WorkingDatabase).TransactionManager.StartTransaction();
        }

        /// <summary>
        /// Текущий документ
        /// </summary>
        public static Document Document => Core.Application.DocumentManager.MdiActiveDocument;

        /// <summary>
        /// Блокирование документа, чтобы иметь возможность вносить изменения в базу
        /// </summary>
        public static DocumentLock LockDocument()
        {
            // Requires an active document, because Document is null when none is open. The caller
            // owns the returned lock and must dispose it to release the document.
            return Document.LockDocument();
        }

        /// <summary>
        /// Текущая база чертежа
        /// </summary>
        public static Database Database => HostApplicationServices.WorkingDatabase;

        /// <summary>
        /// Редактор текущего документа
        /// </summary>
        public static Editor Editor => Core.Application.DocumentManager.MdiActiveDocument?.Editor;

        /// <summary>
        /// Обновление графики чертежа. 
        /// И не проверяем пустоту документа
        /// </summary>
        public static void Regen() 
        {
            // Needs an active document, because Editor is null when none is open.
            Editor.Regen();
        }


        /// <summary>
        /// Очистка неявного выбора (других команд)
        /// </summary>
        public static void ClearImpliedSelection()
        {
            // An empty array empties the implied (pickfirst) selection. Like Regen, this needs an
            // active document.
            Editor.SetImpliedSelection(new ObjectId[0]);
        }

        /// <summary>
        /// Очистка неявного выбора (других команд)
        /// </summary>
        public static void ClearImpliedSelection(this Editor ed)
        {
            ed.SetImpliedSelection(new ObjectId[0]);
        }

        #region Working with document properties
        /// <summary>
        /// Block names
        /// </summary>
        public static System.Collections.Generic.List<string> GetBlockNames()
        {
            var items = Application.UIBindings.Collections.Blocks;
            var list = new System.Collections.Generic.List<string>();
            foreach (ICustomTypeDescriptor itm in items)
            {
                // Each item must expose a "Name" property whose value is a string. A missing
                // property or a non-string value throws.
                list.Add((string)itm.GetProperties()["Name"].GetValue(itm));
            }
            // Uses the default culture-sensitive string order, and duplicates are kept. An empty
            // collection gives an empty list.
            list.Sort();
            return list;
        }

        /// <summary>
        /// Layer names
        /// </summary>
        public static System.Collections.Generic.List<string> GetLayerNames()
        {
            var items = Application.UIBindings.Collections.Layers;
            var list = new System.Collections.Generic.List<string>();
            foreach (ICustomTypeDescriptor lay in items)
            {
                // The same "Name" rule applies to layers as to blocks.
                list.Add((string)lay.GetProperties()["Name"].GetValue(lay));
            }
            list.Sort();
            return list;
        }

        /// <summary>
        /// TextStyles
        /// </summary>
        public static System.Collections.Generic.List<string> GetTextstyles()
        {
            var items = Application.UIBindings.Collections.TextStyles;
            var list = new System.Collections.Generic.List<string>();
            foreach (ICustomTypeDescriptor ts in items)
            {
                // The same "Name" rule applies to text styles as to blocks.
                list.Add((string)ts.GetProperties()["Name"].GetValue(ts));
            }
            list.Sort();
            return list;
        }

        #endregion Working with document properties
    }
}
