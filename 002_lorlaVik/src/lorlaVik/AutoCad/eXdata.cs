/*
 * Stores and reads Xrecord data in a ZwCAD drawing in two places: named dictionaries under the
 * drawing's named objects dictionary, and each object's own extension dictionary. The
 * named-dictionary methods open their own transactions, and the writers lock the active document
 * first. The extension-dictionary methods instead open objects through GetObject<T>, which uses
 * the database's top transaction, so the caller must already have a transaction running. Writing
 * to an object creates its extension dictionary if needed, then the Xrecord, then sets the
 * record's data. Check turns a failed condition into a ZwCAD exception carrying an ErrorStatus.
 */
namespace lorlaVik.AutoCad
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZwSoft.ZwCAD.ApplicationServices;
    using ZwSoft.ZwCAD.DatabaseServices;
    using zac = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
    using Exception = ZwSoft.ZwCAD.Runtime.Exception;//使用zac的名称  
    using ErrorStatus = ZwSoft.ZwCAD.Runtime.ErrorStatus;//使用zac的名称 
   
    /// <summary>
    /// 扩展类
    /// </summary>
    public static  class eXdata
    {
        /// <summary>
        /// 扩展方法，写入扩展数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dictName">字典名称</param>
        /// <param name="key">集合名称</param>
        /// <param name="values">集合列表</param>
        public static void SetXrecord(this Database db, string dictName, string key, params TypedValue[] values)
        {
            var data = new ResultBuffer(values);
            // Writes need the document locked; the lock is released when this block ends, after
            // the transaction has been disposed.
            using (var doc = zac.DocumentManager.MdiActiveDocument.LockDocument())//锁定文档
            {
                using (var tran = db.TransactionManager.StartTransaction())//启动事务
                {
                    // The named objects dictionary is opened for read and is upgraded only when a
                    // new sub-dictionary must be added, so an existing dictName leaves it
                    // untouched.
                    var dir = tran.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    DBDictionary dict;
                    //如果已经存在拓展数据的字典
                    if (dir.Contains(dictName))
                    {
                        //获取当前字典
                        dict = tran.GetObject(dir.GetAt(dictName), OpenMode.ForWrite, false, true) as DBDictionary;
                    }
                    else 
                    {
                        //创建新的字典拓展
                        dict = new DBDictionary();
                        // UpgradeOpen must come before SetAt, which changes the dictionary; the
                        // new sub-dictionary is then registered with the transaction so it is
                        // saved on commit.
                        dir.UpgradeOpen();
                        dir.SetAt(dictName, dict);
                        tran.AddNewlyCreatedDBObject(dict, true);
                    }
                    // A new Xrecord is made on every call, and SetAt with an existing key puts it
                    // in place of the old entry, so the last write for a key wins.
                    var xrecord = new Xrecord();
                    xrecord.Data = data;
                    dict.SetAt(key, xrecord);
                    tran.AddNewlyCreatedDBObject(xrecord, true); 
                    // Without Commit, disposing the transaction rolls back both the dictionary and
                    // the record.
                    tran.Commit(); //提交事务
                }
            }
        }

        /// <summary>
        /// Same steps as the Database extension overload, but always on the active document's
        /// database, so the locked document and the written database are the same one.
        /// </summary>
        public static void SetXrecord(string dictName, string key, params TypedValue[] values)
        {
            var data = new ResultBuffer(values);
            Document doc = zac.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())//锁定文档
            {
                Database db = doc.Database;
                using (var tran = db.TransactionManager.StartTransaction())//启动事务
                {
                    var dir = tran.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    DBDictionary dict;
                    //如果已经存在拓展数据的字典
                    if (dir.Contains(dictName))
                    {
                        //获取当前字典
                        dict = tran.GetObject(dir.GetAt(dictName), OpenMode.ForWrite, false, true) as DBDictionary;
                    }
                    else
                    {
                        //创建新的字典拓展
                        dict = new DBDictionary();
                        dir.UpgradeOpen();
                        dir.SetAt(dictName, dict);
                        tran.AddNewlyCreatedDBObject(dict, true);
                    }
                    var xrecord = new Xrecord();
                    xrecord.Data = data;
                    dict.SetAt(key, xrecord);
                    tran.AddNewlyCreatedDBObject(xrecord, true);
                    tran.Commit();//提交事务
                }
            }
        }

        /// <summary>
        /// 读取Xrecord
        /// </summary>
        /// <param name="dictName">字典名</param>
        /// <param name="key">集合名称</param>
        /// <returns></returns> 
        public static ResultBuffer GetXrecord(string dictName, string key, Database? dbs = null)
        {
            // Traces the arguments through EDs.Princ before reading.
            EDs.Princ($" GetXrecord dictName={dictName} {key} {dbs}");
            // When dbs is null, the active document's database is read; reading takes no document
            // lock.
            Database db = dbs??zac.DocumentManager.MdiActiveDocument.Database;//读取数据不需加锁
            
            // Each missing level (dictionary, key or Xrecord) returns null instead of throwing.
            using (var tran = db.TransactionManager.StartTransaction())//启用事务
            {
                var dir = tran.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                //是否包含拓展数据字典
                if (!dir.Contains(dictName))
                {
                    return null;
                }
                var dict = tran.GetObject(dir.GetAt(dictName), OpenMode.ForRead) as DBDictionary;
                if (dict == null || !dict.Contains(key))
                {
                    return null;
                }
                var xrecord = tran.GetObject(dict.GetAt(key), OpenMode.ForRead) as Xrecord;
                if (xrecord == null)
                {
                    return null;
                }
                return xrecord.Data;
            }
        }


        /// <summary>
        /// 读取Xrecord
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dictName"></param>
        /// <param name="key"></param>
        /// <param name="dbs"></param>
        /// <returns></returns>
        public static List<T> GetXrecord<T>(string dictName, string key, Database? dbs = null)
        {
            var doc = zac.DocumentManager.MdiActiveDocument;
            Database db = dbs??doc.Database;//读取数据不需加锁
            // A missing dictionary, key, Xrecord or Data leaves this list empty, so callers get an
            // empty list rather than null.
            var result = new List<T>();
            using (var tran = db.TransactionManager.StartTransaction())//启用事务
            {
                var dir = tran.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                //是否包含拓展数据字典
                if (dir.Contains(dictName))
                {
                    var dict = tran.GetObject(dir.GetAt(dictName), OpenMode.ForRead) as DBDictionary;
                    if (dict != null && dict.Contains(key))
                    {
                        var xrecord = tran.GetObject(dict.GetAt(key), OpenMode.ForRead) as Xrecord;
                        if (xrecord != null)
                        {
                            if (xrecord.Data != null)
                            {
                                // Only DXF group code 1000 (string) entries are used, and each one
                                // yields one T. For example, a record holding two strings and one
                                // real gives a list of two items.
                                foreach (var item in xrecord.Data.AsArray())
                                {
                                    if (item.TypeCode == 1000)
                                    {
                                        // T needs a public parameterless constructor for
                                        // Activator.CreateInstance; the new instance and the
                                        // string both go to XmlIOs.ReadXML, and the instance is
                                        // added after that call returns.
                                        var t = (T)Activator.CreateInstance(typeof(T));
                                        var str = item.Value as string;
                                        XmlIOs.ReadXML<T>(t, str);
                                        result.Add(t);
                                    }
                                }
                            }
                        }
                    }
                }
                tran.Commit();
            }
            return result;
        }

        /// <summary>
        /// 打印Xrecord
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dictName">字典名称</param>
        public static void ListXrecord(this Database db, string dictName = "MIVELIA")
        {
            // Each Xrecord under the named dictionary is printed between START and END marker
            // lines that carry its key. Entries of other types are skipped, and a null db prints
            // only the opening and closing lines.
            EDs.Princ($"\nListXrecord< db={db} dictName={dictName}");
            if (db != null)
            {
                using (var tran = db.TransactionManager.StartTransaction())//启用事务
                {
                    var dir = tran.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                    if (dictName == "" || dir.Contains(dictName))
                    {
                        var dict = tran.GetObject(dir.GetAt(dictName), OpenMode.ForRead) as DBDictionary;
                        if (dict != null)
                        {
                            foreach (DBDictionaryEntry entry in dict)
                            {
                                var xrecord = tran.GetObject(entry.Value, OpenMode.ForRead) as Xrecord;
                                if (xrecord != null)
                                {
                                    EDs.Princ("=>>>>>>>>>>>>>>>>" + entry.Key + ".START");
                                    EDs.Princ(xrecord.Data);
                                    EDs.Princ("=<<<<<<<<<<<<<<<<" + entry.Key + ".END");
                                }
                            }
                        }
                    }
                    tran.Commit();
                }
            }
            EDs.Princ("ListXrecord> \n");
        }



        /// <summary>
        /// Throws an Exception if condition is false.
        /// </summary>
        /// <param name="es">The ErrorStatus</param>
        /// <param name="condition">The condition to test.</param>
        /// <param name="msg">An optional error message.</param>
        public static void Check(this ErrorStatus es, bool condition, string? msg = null)
        {
            // Nothing happens when condition holds; otherwise a ZwCAD runtime exception carries
            // es, plus msg when one is given. For example,
            // ErrorStatus.NullObjectId.Check(!id.IsNull) throws only for a null id.
            if (!condition)
            {
                if (msg == null)
                {
                    throw new Exception(es);
                }
                else
                {
                    throw new Exception(es, msg);
                }
            }
        }

        /// <summary>
        /// Open the object.
        /// 
        /// 功   能: 打开数据库对象
        /// 
        /// 参   数:
        /// 参   数  类型                               含义
        /// <see cref="ObjectId" />  id                                 schema表示数据库对象的集合中对象的ID。    
        /// OpenMode                    mode                         对数据库对象的访问类型。   
        /// Bool                        openErased                   确定是否打开已删除的数据库对象的标记。
        /// Bool                        forceOpenOnLockedLayer       确定是否打开锁定图层上的数据库对象的标记。 
        /// 
        /// 返回值  类型                      含义
        /// DBObject                 如果成功则为对象为非null,异常引发失败、坏的对象ID，交易死亡等。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">schema表示数据库对象的集合中对象的ID。</param>
        /// <param name="mode">对数据库对象的访问类型。</param>
        /// <param name="openErased">确定是否打开已删除的数据库对象的标记。</param>
        /// <param name="forceOpenOnLockedLayer">确定是否打开锁定图层上的数据库对象的标记。</param>
        /// <returns></returns>
        public static T GetObject<T>(this ObjectId id, OpenMode mode = OpenMode.ForRead,
            bool openErased = false, bool forceOpenOnLockedLayer = false) where T : DBObject
        {
            // Both checks run before any open: a null id, or a database with no running
            // transaction, throws with the matching ErrorStatus.
            ErrorStatus.NullObjectId.Check(!id.IsNull);
            var tr = id.Database.TransactionManager.TopTransaction;
            ErrorStatus.NoActiveTransactions.Check(tr != null);
            // The object belongs to the caller's innermost transaction; the cast to T throws
            // InvalidCastException when the opened object is of another type.
            return (T)tr.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        }


        /// <summary>
        /// 试图获取<see cref="DBObject"/>的扩展字典。
        /// </summary>
        /// <param name="source">源数据对象，不能为<see langword="null" />。</param>
        /// <returns>扩展字典，如果不存在则为null。</returns>
        public static DBDictionary? TryGetExtensionDictionary(this DBObject source)
        {
            Assert.IsNotNull(source, "source");
            ObjectId oid = source.ExtensionDictionary;
            // An object without an extension dictionary gives null; otherwise the dictionary is
            // opened for read through the caller's top transaction.
            if (oid == ObjectId.Null)
            {
                return null;
            }
            return GetObject<DBDictionary>(oid);
        }

        /// <summary>
        /// 获取<see cref="DBObject"/>的扩展字典，如果不存在则创建。
        /// </summary>
        /// <param name="source">源数据对象，不能为<see langword="null" />。</param>
        /// <returns>扩展字典。</returns>
        public static DBDictionary GetOrCreateExtensionDictionary(this DBObject source)
        {
            Assert.IsNotNull(source, "source");
            var dict = source.ExtensionDictionary;
            if (dict == ObjectId.Null)
            {
                // Creating the extension dictionary changes source, so it is upgraded to write
                // first; a failing UpgradeOpen is ignored and creation runs anyway.
                try
                {
                    source.UpgradeOpen();
                }
                catch
                {
                }
                source.CreateExtensionDictionary();
            }
            // source.ExtensionDictionary is read again because the local id is still Null when the
            // dictionary was just created.
            return GetObject<DBDictionary>(source.ExtensionDictionary)!;
        }

        /// <summary>
        /// 获取<see cref="DBObject"/>的扩展字典中指定的结果缓冲区对象。
        /// </summary>
        /// <param name="source">源数据对象，不能为<see langword="null" />。</param>
        /// <param name="key">指定的结果缓冲区对象名。</param>
        /// <returns>结果缓冲区对象。</returns>
        public static ResultBuffer? GetXDictionaryXrecordData(this DBObject source, string key)
        {
            Assert.IsNotNull(source, "source");
            Assert.IsNotNullOrWhiteSpace(key, "key");
            // key must be non-blank, which is checked before the lookup; a missing dictionary or a
            // missing key both give null.
            DBDictionary? dict = TryGetExtensionDictionary(source);
            if (dict == null)
            {
                return null;
            }
            return GetXrecordData(dict, key);
        }

        /// <summary>
        /// 获取<see cref="DBObject"/>的扩展字典中的所有结果缓冲区对象。
        /// </summary>
        /// <param name="source">源数据对象，不能为<see langword="null" />。</param>
        /// <returns>结果缓冲区对象列表。</returns>
        public static List<ResultBuffer>? XrecordData(this DBObject source)
        {
            Assert.IsNotNull(source, "source");
            DBDictionary? dict = TryGetExtensionDictionary(source);
            if (dict == null)
            {
                return null;
            }
            return GetXrecordData(dict);
        }

        /// <summary>
        /// 获取<see cref="DBObject"/>的扩展字典中的所有结果缓冲区对象。
        /// </summary>
        /// <param name="source">源数据对象，不能为<see langword="null" />。</param>
        /// <returns>结果缓冲区对象列表。</returns>
        public static List<ResultBuffer> XrecordData(this ObjectId source)
        {
            // Starts as an empty list, which is returned unchanged for a null id or for an id with
            // no database.
            var result = new List<ResultBuffer>();
            if (source != ObjectId.Null && source.Database != null)
            {
                using (Transaction tr = source.Database.TransactionManager.StartTransaction())
                {
                    // The DBObject overload returns null when the object has no extension
                    // dictionary, so this method can return null even though the list starts out
                    // empty.
                    result = XrecordData(tr.GetObject(source, OpenMode.ForRead)!);
                    tr.Commit();
                }
            }
            return result!;
        }

        /// <summary>
        /// 设置关联数据
        /// </summary>
        /// <param name="e"></param>
        /// <param name="obj"></param>
        /// <param name="objs"></param>
        public static void SetXrecordData(this DBObject e, object obj, params object[] objs)
        {
            // Builds one buffer from objs, skipping null items, and stores it under the type name
            // of obj, which supplies only the key. For example, e.SetXrecordData(p, "A", 3, 2.5)
            // with p an lhPoint writes codes 1000, 1070 and 1040 under the key "lhPoint".
            ResultBuffer result = new ResultBuffer();
            foreach (var item in objs)
            {
                if (item != null)
                {
                    // The default is DXF code 1000 (string). The checks below are independent ifs,
                    // so the last match sets the code, and any type not listed keeps 1000.
                    var typecode = 1000;
                    if (item is ObjectId id)
                    {
                        // An ObjectId is stored as its handle with code 1005 (database handle) and
                        // skips the other checks.
                        result.Add(new TypedValue(1005, id.Handle));
                        continue;
                    }
                    else
                    {
                        if (item is string str)
                        {
                            typecode = 1000;
                        }

                        if (item is int i)
                        {
                            typecode = 1070;
                        }

                        if (item is double dou)
                        {
                            typecode = 1040;
                        }

                        if (item is ZwSoft.ZwCAD.Geometry.Point3d pt)
                        {
                            typecode = 1010;
                        }

                        if (item is ZwSoft.ZwCAD.DatabaseServices.Handle handle)
                        {
                            typecode = 1005;
                        }
                        var tp = new TypedValue(typecode, item);
                        result.Add(tp);
                    }
                }
            }
            // An existing record with the same type-name key is overwritten, so each object keeps
            // one record per type of obj.
            e.SetXDictionaryXrecordData(obj.GetType().Name, result);
        }

        /// <summary>
        /// 设置<see cref="DBObject"/>的扩展字典中的结果缓冲区对象。
        /// </summary>
        /// <param name="target">目标数据对象，不能为<see langword="null" />。</param>
        /// <param name="key">指定的结果缓冲区对象名。</param>
        /// <param name="values">指定的结果缓冲区对象值。</param>
        public static void SetXDictionaryXrecordData(this DBObject target, string key, params TypedValue[] values)
        {
            target.SetXDictionaryXrecordData(key, new ResultBuffer(values));
        }

        /// <summary>
        /// 设置<see cref="DBObject"/>的扩展字典中的结果缓冲区对象。
        /// </summary>
        /// <param name="target">目标数据对象，不能为<see langword="null" />。</param>
        /// <param name="key">指定的结果缓冲区对象名。</param>
        /// <param name="data">指定的结果缓冲区对象。</param>
        public static void SetXDictionaryXrecordData(this DBObject target, string key, ResultBuffer? data)
        {
            Assert.IsNotNull(target, "target");
            Assert.IsNotNullOrWhiteSpace(key, "key");
            // Creates the target's extension dictionary when it is missing, so target must be open
            // in a running transaction.
            SetXrecordData(target.GetOrCreateExtensionDictionary(), key, data);
        }

        /// <summary>
        /// 获取字典中指定的结果缓冲区对象。
        /// </summary>
        /// <param name="dict">指定的字典，不能为<see langword="null" />。</param>
        /// <param name="key">指定的结果缓冲区对象名。</param>
        /// <returns>结果缓冲区对象。</returns>
        public static ResultBuffer? GetXrecordData(this DBDictionary dict, string key)
        {
            Assert.IsNotNull(dict, "dict");
            if (!dict.Contains(key))
            {
                return null;
            }
            // The entry is opened for read through the top transaction; an entry that is not an
            // Xrecord makes the cast in GetObject throw.
            return ((ObjectId)dict[key]).GetObject<Xrecord>()!.Data;
        }

        /// <summary>
        /// 获取字典中的所有结果缓冲区对象。
        /// </summary>
        /// <param name="dict">指定的字典，不能为<see langword="null" />。</param>
        /// <returns>结果缓冲区对象列表。</returns>
        public static List<ResultBuffer> GetXrecordData(this DBDictionary dict)
        {
            Assert.IsNotNull(dict, "dict");
            var result = new List<ResultBuffer>();
            // Every entry must be an Xrecord, or GetObject's cast throws; an empty dictionary
            // gives an empty list.
            foreach (DBDictionaryEntry entry in dict)
            {
                result.Add(entry.Value.GetObject<Xrecord>()!.Data);
            }
            return result;
        }

        /// <summary>
        /// 设置字典中指定的结果缓冲区对象。
        /// </summary>
        /// <param name="dict">指定的字典，不能为<see langword="null" />。</param>
        /// <param name="key">指定的结果缓冲区对象名。</param>
        /// <param name="values">指定的结果缓冲区对象值。</param>
        public static void SetXrecordData(this DBDictionary dict, string key, params TypedValue[] values)
        {
            dict.SetXrecordData(key, new ResultBuffer(values));
        }

        /// <summary>
        /// 设置字典中指定的结果缓冲区对象。
        /// </summary>
        /// <param name="dict">指定的字典，不能为<see langword="null" />。</param>
        /// <param name="key">指定的结果缓冲区对象名。</param>
        /// <param name="data">指定的结果缓冲区对象。</param>
        public static void SetXrecordData(this DBDictionary dict, string key, ResultBuffer? data)
        {
            Assert.IsNotNull(dict, "dict");
            Assert.IsNotNullOrWhiteSpace(key, "key");
            Xrecord xrecord;
            if (dict.Contains(key))
            {
                // An existing record is reopened for write, so its ObjectId and handle stay the
                // same and only its Data changes.
                xrecord = ((ObjectId)dict[key]).GetObject<Xrecord>(OpenMode.ForWrite, openErased: false, forceOpenOnLockedLayer: true)!;
            }
            else
            {
                // A new key needs the dictionary open for write, and the record is added to the
                // top transaction, which requires a transaction to be active.
                dict.UpgradeOpen();
                xrecord = new Xrecord();
                dict.SetAt(key, xrecord);
                dict.Database.TransactionManager.TopTransaction.AddNewlyCreatedDBObject(xrecord, true);
            }

            // Data may be null; whatever is given replaces the record's whole content.
            xrecord.Data = data;
        }
    }
}
