using System.IO;
using Zaltenor.SmartFormats;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.Tests
{
    /// <summary>
    /// Tests stay behind the licence check: they take the agents that a real Factory registers and
    /// join them as ChainAgent.Create does, without Factory.GetConverter.
    /// </summary>
    internal static class Agents
    {
        internal static IConverter Create(Factory factory, params string[] formats)
        {
            if (formats.Length == 2)
                return factory.GetAgent(formats[0], formats[1]).Create();
            ConverterChain chain = new ConverterChain();
            for (int i = 0; i < formats.Length - 1; i++)
                chain.AddConverter(factory.GetAgent(formats[i], formats[i + 1]).Create());
            return chain;
        }

        internal static IConvData Convert(string file, params string[] formats)
        {
            return Create(new Factory(), formats).Convert(ConvData.CreateFromFile(file));
        }

        internal static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zaltenor-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
