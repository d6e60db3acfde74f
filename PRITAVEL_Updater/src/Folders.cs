/*
 * Holds one pair of source and target directory paths, consumed by the directory move in Program.
 */
namespace PRITAVEL_Updater
{
    public class Folders
    {
        public string Source { get; private set; }
        public string Target { get; private set; }

        public Folders(string source, string target)
        {
            Source = source;
            Target = target;
        }
    }
}
