using QRCoder;
using System.Data.SQLite;
using System.Windows.Forms;

namespace PRITAVEL.Singletons
{
    partial class DatabaseSQLiteS
    {
    }
}
