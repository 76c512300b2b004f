// The phone stand-in's start: boots the phone, starts the app, then takes one screen command a
// line from standard input: show, tap N, text N VALUE, toggle N, pick N K, answer TEXT,
// wait SECONDS, back, sleep, resume, quit.
using System;

namespace Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Command("show"));
            while (!phone.Quit)
            {
                var line = Console.ReadLine();
                if (line != null) Console.WriteLine("> " + line);
                Console.WriteLine(phone.Command(line));
            }
        }
    }
}
