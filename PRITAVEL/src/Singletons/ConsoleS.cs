/*
 * Writes to the console only when hasConsole has been set to true. Otherwise messages are silently
 * dropped.
 */
using System;


namespace PRITAVEL.Singletons
{
    class ConsoleS
    {
        public static bool hasConsole = false;

        private ConsoleS()
        {

        }

        public static void WriteLine(string msg)
        {
            if (hasConsole)
                Console.WriteLine(msg);
        }


    }
}
