/*
 * Stores an object's state as one XML string in an xrecord. The xrecord goes either in a
 * DBObject's extension dictionary under the runtime type name, or through eXdata in a named
 * location "MIVELIA.<namespace>". ToString produces the XML through XmlIOs, and reading parses it
 * back into the same instance. ProfileExtensions adds saving to the named location and wrapping
 * block references as profiles.
 */
namespace lorlaVik.AutoCad.BaseObject;

public class Profile
{
    public Guid ID {get; set;}
    public string Name { get; set; }   
    public ObjectId ObjectId { get; set; }
    [NonSerialized]
    public DBObject DBObject = null;
    public List<DBObject> DBObjectCollection { get; set; }
    
    

    public bool HasXrecordPRC;
    
    public Profile() : base()
    {
        this.InitialProperties();
    }
    public Profile(DBObject cv): base()
    {
        this.InitialProperties();
        Read(cv);
    }
    public Profile(ObjectId id) : base()
    {
        this.InitialProperties();
        Read(id);
    }
    public void Save(DBObject db)
    {
        db.SetXDictionaryXrecordData(GetType().Name,
            new TypedValue(1000, ToString()));

    }
    public void Read(ObjectId id)
    {
        using (Transaction tr = id.Database.TransactionManager.StartTransaction())
        {
            var db = tr.GetObject(id, OpenMode.ForRead);
            DBObject = db;
            Read(db);
        }
        ObjectId = id;
    }
    public void Read(DBObject cv)
    {
        var xrec = cv.GetXDictionaryXrecordData(GetType().Name);
        // Only the first value of the xrecord is read, and an empty string still sets
        // HasXrecordPRC but skips parsing. DBObject and ObjectId are set whether or not a record
        // exists.
        if (xrec != null)
        {
            HasXrecordPRC = true;
            var raws = xrec.AsArray()[0].Value.ToString();
            if (raws != "") XmlIOs.ReadXML(this, raws);
        }
        DBObject = cv;
        ObjectId = cv.ObjectId;
    }
    static bool debug = true;
    /// <summary>
    /// Returns a fresh T with default state when the record is missing, empty or has an empty first
    /// value; InitialList runs before parsing. A missing record also prints the lookup path and
    /// lists the xrecords stored under that name.
    /// </summary>
    public static T ReadFromDatabase<T>(Database db = null) where T : Profile,new() 
    {
        ResultBuffer res = eXdata.GetXrecord(XName(typeof(T)), typeof(T).Name, db);
        if (res != null) 
        {
            TypedValue[] tps = res.AsArray();
            if (tps.Length != 0)
            {
                string raws = tps[0].Value.ToString();
                if (raws != "")
                {
                    T t = new();
                    t.InitialList();
                    XmlIOs.ReadXML(t, raws);
                    return t;
                }
            }
            
        }
        else
        {
            EDs.Princ("Null: " + XName(typeof(T)) + "/" + typeof(T).Name);
            if ((db ?? HostApplicationServices.WorkingDatabase) != null) eXdata.ListXrecord(db ?? HostApplicationServices.WorkingDatabase, XName(typeof(T)));
        }
        return new T();
    }
    private void Save(string _ns) 
    {
        eXdata.SetXrecord(XName(_ns), GetType().Name,
            new TypedValue(1000, ToString()));
    }
    /// <summary>
    /// An empty ns gives just MIVELIA with no dot.
    /// </summary>
    private static string XName(string ns) => "MIVELIA" + (ns != "" ? "." + ns.Rem(" ") : "");
    public static string XName(Type T) => "MIVELIA." + T.Namespace.Rem(" ");
    public override string ToString() => XmlIOs.ToXE(this).ToString();
}
public static class ProfileExtensions 
{
    /// <summary>
    /// The location comes from T's namespace but the entry name comes from the runtime type, so
    /// ReadFromDatabase finds the entry only when T equals that runtime type.
    /// </summary>
    public static void SaveToDatabase<T>(this T prof) where T : Profile  
    {
        eXdata.SetXrecord(Profile.XName(typeof(T)), prof.GetType().Name,
            new TypedValue(1000, prof.ToString()));
    }
    public static List<Profile> ReadProfiles(this List<ObjectId> ids,Transaction tr,OpenMode om =  OpenMode.ForRead) 
    {
        List<Profile> res = new();
        foreach (var id in ids)
        {
            // Ids that are not block references are skipped, so the result can be shorter than
            // ids.
            if (tr.GetObject(id, om) is BlockReference db) res.Add(new(db));
        }
        return res;
    }
    public static List<T> ReadProfiles<T>(this List<ObjectId> ids, Transaction tr, OpenMode om = OpenMode.ForRead) where T : Profile
    {
        List<T> res = new();
        foreach (var id in ids)
        {
            // Activator needs T to have a public constructor that accepts the block reference;
            // otherwise it throws.
            if (tr.GetObject(id, om) is BlockReference db) res.Add(Activator.CreateInstance(typeof(T),db) as T);
        }
        return res;
    }
}
