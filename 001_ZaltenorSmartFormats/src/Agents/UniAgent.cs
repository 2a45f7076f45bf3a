/*
 * Generic agent for converters that need no constructor arguments. It stores the format pair and
 * the weight, and Create returns a new T each time.
 */
using System;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    internal class UniAgent<T> : IAgent where T : IConverter, new()
    {
        public UniAgent(string from, string to)
            : base()
        {
            this._from = from;
            this._to = to;
            // Without an explicit weight the agent costs 0, so steps through it add nothing to
            // Factory's route weight.
            this._weight = 0;
        }
        public UniAgent(string from, string to, int weight)
            : base()
        {
            this._from = from;
            this._to = to;
            this._weight = weight;
        }
        #region IAgent Members
        public IConverter Create()
        {
            return new T();
        }
        public int Weight
        {
            get { return this._weight; }
        }
        public string From
        {
            get { return this._from; }
        }
        public string To
        {
            get { return this._to; }
        }
        public string Description
        {
            get
            {
                // Formats are upper-cased, so (wmz, wmf) gives "Convert WMZ to WMF format"; a null
                // from would throw here.
                return string.Format("Convert {0} to {1} format", this._from.ToUpper(), this._to.ToUpper());
            }
        }
        #endregion
        #region Private
        string _from;
        string _to;
        int _weight;
        #endregion
    }
}
