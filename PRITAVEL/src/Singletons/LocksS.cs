/*
 * Shared lock objects; LoggerS guards all its log file accesses with logsLock.
 */
namespace PRITAVEL.Singletons
{
    class LocksS
    {
        public static readonly object logsLock = new object();
        public static readonly object transakcijaLock = new object();
    }
}
