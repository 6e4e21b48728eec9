using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Captures what an action writes to the Console. The Console is one per process, so every
    /// test class that uses this is in the "Console" collection and never runs beside another.
    /// </summary>
    static class Output
    {
        public static string Of(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);

            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }

            return writer.ToString();
        }
    }
}
