/*
 * Pairs a numeric timestamp with a log message as a value type.
 */
namespace PRITAVEL.Singletons
{
    struct LogLine
    {
        public long timestamp;
        public string message;
    }
}
