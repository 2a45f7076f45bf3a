/*
 * Generic agent that pairs any converter type having a parameterless constructor with a from/to
 * name pair and an optional weight. Create instantiates a new T on every call, and Description
 * upper-cases the two names around " to ".
 */
namespace Zaltenor.SmartFormats.Agents
{
    class UniAgent<T> : IAgent where T : IConverter, new()
    {
        string from;
        string to;
        int weight;

        public virtual IConverter Create()
        {
            return new T();
        }

        /// <summary>
        /// Without an explicit weight, the field keeps its default of 0.
        /// </summary>
        public UniAgent(string from, string to)
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// Chains to the two-argument constructor so the names are set before the weight.
        /// </summary>
        public UniAgent(string from, string to, int weight) : this(from, to)
        {
            this.weight = weight;
        }

        #region IAgent Members

        public string From
        {
            get { return from; }
        }

        public string To
        {
            get { return to; }
        }

        public string Description
        {
            get
            {
                return From.ToUpper() + " to " + To.ToUpper() + " converter";
            }
        }

        public int Weight
        {
            get { return weight; }
        }
        #endregion
    }
}
