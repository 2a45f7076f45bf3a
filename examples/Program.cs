using System;
using Zaltenor.SmartFormats;

namespace Example
{
    /// <summary>
    /// A library user's program: activate SmartFormats, then convert one file by its extensions.
    /// Usage: mono Example.exe &lt;password&gt; &lt;input&gt; &lt;output&gt;
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example.exe <password> <input> <output>");
                return 1;
            }

            if (!Factory.Activate(args[0]))
            {
                Console.Error.WriteLine("SmartFormats refused the password: it stays locked.");
                return 2;
            }

            Factory factory = new Factory();
            factory.Convert(args[1], args[2], "");
            Console.WriteLine("Wrote " + args[2]);
            return 0;
        }
    }
}
