// Stand-in for Android and the device's screen: `mono Host.exe [--data DIR] [--tablet]` starts the app
// and then reads one command a line from stdin (see HostSession), printing the screen after each.
using System;

namespace SalesAnywhere.Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            string data = "data";
            bool tablet = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--tablet") tablet = true;
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else { Console.Error.WriteLine("usage: Host.exe [--data DIR] [--tablet]"); return 2; }
            }
            using (var session = new HostSession(data, tablet))
            {
                session.Start();
                Console.Write(session.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line);
                    Console.Write(session.Do(line));
                    if (line.Trim() == "quit") break;
                }
            }
            return 0;
        }
    }
}
