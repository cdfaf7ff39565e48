// Stand-in for System.Data.OleDb.OleDbConnection. OLE DB (the Jet engine behind EEData.mdb) exists
// only on Windows, and Mono's OleDbConnection throws NotImplementedException when constructed,
// which stops Form1 before its window opens. Form1 only constructs its field conn and never opens
// it, so this class has no members of its own. It is declared in the program's namespace, where it
// comes before the type that "using System.Data.OleDb;" brings in; no line of Form1 changes.
namespace ZenvoRa
{
    internal class OleDbConnection
    {
    }
}
