// The phone as a console program: starts the app, then reads one command a line from stdin and prints
// the screen after each (see PhoneDriver). Example: printf 'tap Sign up\nquit\n' | dotnet run --project stubs/Phone
using System;

namespace Phone
{
	static class Program
	{
		static void Main()
		{
			var phone = new PhoneDriver();
			Console.Write(phone.Start());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0)
					continue;
				Console.WriteLine("> " + line.Trim());
				var screen = phone.Run(line);
				if (screen == null)
					break;
				Console.Write(screen);
			}
		}
	}
}
