/*
 * Funnels every overload into WriteLine(string): an exception becomes one formatted line with
 * message, inner-exception marker and stack trace, then recursion repeats this for each nested
 * inner exception.
 */
using System;
using System.Diagnostics;

namespace BelroVik
{
	public static class Logger
	{
        public static void WriteLine(Exception e)
        {
            WriteLine("EXCEPTION {0} {1} STACK TRACE {2}", e.Message, e.InnerException != null ? " HAS INNER EXCEPTION" : "", e.StackTrace);

            if (e.InnerException != null)
            {
                WriteLine(e.InnerException);
            }
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        public static void WriteLine(string line)
        {
        }
	}
}
