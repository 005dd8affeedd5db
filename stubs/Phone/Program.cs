// The phone's console: starts the app as Android would and hands it one line of input at a time (see Phone.cs).
// `--open PATH` starts it with that document handed to the app, as "Open with" does.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var phone = new Phone(Console.Out);
            // The process exits when the app closes; Android keeps it.
            phone.Closed += () => Environment.Exit(0);
            phone.Start(args.Length == 2 && args[0] == "--open" ? args[1] : null);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                phone.Input(line);
            }
        }
    }
}
