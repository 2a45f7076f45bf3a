using System;
using System.Collections.Generic;
using System.Text;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Drop converters manager
    /// </summary>
    public class DropManager
    {
        /// <summary>
        /// Created on first access to Specific. Instances built with the public constructor keep
        /// their own converters.
        /// </summary>
        internal static DropManager _global;
        internal Dictionary<string, IDropConverter> _converters = new Dictionary<string, IDropConverter>();

        public DropManager() { }

        /// <summary>
        /// Current instance
        /// </summary>
        public static DropManager Specific
        {
            get
            {
                if (null == _global)
                {
                    _global = new DropManager();
                }

                return _global;
            }
        }

        /// <summary>
        /// Add converter to manager
        /// </summary>
        /// <param name="converter">Converter</param>
        public void AddConverter(IDropConverter converter)
        {
            // One converter per format. A second converter for the same format throws instead of
            // replacing the first.
            if (_converters.ContainsKey(converter.Format))
            {
                throw new CriticalException("Agent already exists");
            }

            _converters[converter.Format] = converter;
        }

        /// <summary>
        /// Get converter
        /// </summary>
        /// <param name="to">Format to convert to</param>
        /// <returns>Converter</returns>
        public IDropConverter GetConverter(string to)
        {
            IDropConverter result = null;

            // Returns null when no converter is registered for the format. The lookup is
            // case-sensitive.
            _converters.TryGetValue(to, out result);

            return result;
        }

        /// <summary>
        /// Convert drag data
        /// </summary>
        /// <param name="to">Format to convert to</param>
        /// <param name="data">Data to convert</param>
        /// <returns>Converted data</returns>
        public object Convert(string to, DropData data)
        {
            object result = null;

            IDropConverter converter;
            // An unknown format returns null, the same as a converter that returns null.
            if (_converters.TryGetValue(to, out converter))
            {
                result = converter.Convert(data);
            }

            return result;
        }
    }
}
