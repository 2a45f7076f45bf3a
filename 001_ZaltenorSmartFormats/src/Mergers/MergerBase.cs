using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Mergers
{
    /// <summary>
    /// Common part of the mergers: the properties they read and set.
    /// </summary>
    public abstract class MergerBase : IMerger
    {
        PropertyStorage _properties = new PropertyStorage();

        public PropertyStorage Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public abstract IConvData Merge(IConvData doc1, IConvData doc2);
    }
}
