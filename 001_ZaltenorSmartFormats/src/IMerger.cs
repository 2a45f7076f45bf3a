/*
 * Contract for combining two conversion results into one, with properties the caller can read.
 */
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats
{
    public interface IMerger
    {
        PropertyStorage Properties { get; }

        IConvData Merge(IConvData doc1, IConvData doc2);
    }
}
