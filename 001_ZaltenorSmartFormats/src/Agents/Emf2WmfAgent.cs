/*
 * Advertises a direct emf to wmf conversion at weight 1, lower than the weight 4 of the pdf
 * agents, so Factory's route search favours steps through it. Create hands out a fresh Emf2Wmf on
 * every call.
 */
using System;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    internal class Emf2WmfAgent : IAgent
    {
        public Emf2WmfAgent()
            : base()
        {
        }

        #region IAgent Members

        public IConverter Create()
        {
            return new Emf2Wmf();
        }

        public int Weight
        {
            get { return 1; }
        }

        public string From
        {
            get { return "emf"; }
        }

        public string To
        {
            get { return "wmf"; }
        }

        public string Description
        {
            get
            {
                return "Convert EMF to WMF format by using Win API, place to win/system32/spool/prtprocs/w32x86/";
            }
        }

        #endregion
    }
}
