// The start program: Android's part (start the MainLauncher activity, run the main thread), then one
// command a line from standard input (README.md), each answered with the screen.
using System;

namespace Stubs
{
    static class Program
    {
        static void Main()
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                    Console.WriteLine(phone.Run(line));
            }
            Environment.Exit(0);
        }
    }
}
