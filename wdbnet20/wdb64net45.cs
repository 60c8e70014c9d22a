// The installer's names for the engine (namespace wdb64net45): the same engine and the same
// vocabulary as wdbnet20, not a second one. IWDB, IWDBRec, IWDBRecList, WDBID and the enums come
// from wdbnet20 itself (the installer project has a global using of wdbnet20).
namespace wdb64net45
{
    /// <summary>A record: <c>new WDBRec64()</c>, passed to IWDB.ReadFirst/Append.</summary>
    public class WDBRec64 : wdbnet20.WDBRecClass, IWDBRecStrm
    {
    }

    /// <summary>A database file: <c>new WDBFile64()</c>, used through IWDB.</summary>
    public class WDBFile64 : wdbnet20.WDBFileClass
    {
    }

    /// <summary>
    /// A record seen as a stream source; the transport agents (005/006, out of the build) cast
    /// their records to it.
    /// </summary>
    public interface IWDBRecStrm
    {
    }

    /// <summary>The address family of the connecting host, as the transport agents write it.</summary>
    public enum WDBIPType
    {
        WDBVAL_IMFTMSG_IPTYPE_UNK = 0,
        WDBVAL_IMFTMSG_IPTYPE_v4 = 1,
        WDBVAL_IMFTMSG_IPTYPE_v6 = 2,
    }
}
