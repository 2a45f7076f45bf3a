using System.IO;
using Xunit;

namespace Zaltenor.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void TxtToHtml()
        {
            string txt = Path.Combine(Agents.TempDir(), "a.txt");
            File.WriteAllText(txt, "a < b");
            using (var res = Agents.Convert(txt, "txt", "html"))
            {
                Assert.Contains("a &lt; b", new StreamReader(res.Stream).ReadToEnd());
            }
        }
    }
}
