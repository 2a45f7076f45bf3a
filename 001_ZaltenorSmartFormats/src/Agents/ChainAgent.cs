/*
 * Wraps a multi-step route between formats as one agent. The constructor resolves a direct agent
 * for each adjacent pair of formats, and Create builds a ConverterChain with one converter per
 * step, all sharing the factory's temporary folder.
 */
using System;
using System.Collections.Generic;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Agents
{
    internal class ChainAgent : IAgent
    {
        #region IAgent Members
        public IConverter Create()
        {
            ConverterChain ret = new ConverterChain();
            if (cnvlist != null && cnvlist.Count > 0)
            {
                foreach (IAgent ag in cnvlist)
                {
                    IConverter ic = ag.Create();
                    ret.AddConverter(ic);
                    // Each converter gets the folder here, and ConverterChain's TempFolder setter
                    // below passes it to every added converter again.
                    ic.TempFolder = _fact.TempFolder;
                }
                ret.TempFolder = _fact.TempFolder;
            }
            return ret;
        }
        public int Weight
        {
            get { return _weight; }
        }
        public string From
        {
            get { return _from; }
        }
        public string To
        {
            get { return _to; }
        }
        public string Description
        {
            get
            {
                // Joins the step descriptions with commas, so steps described as A and B give "A,
                // B".
                String res = string.Empty;
                foreach (IAgent a in cnvlist)
                {
                    if (String.IsNullOrEmpty(res))
                        res = a.Description;
                    else
                        res += ", " + a.Description;
                }
                return res;
            }
        }
        #endregion
        internal ChainAgent(string[] chain, int weight, Factory factory)
        {
            // At least two formats are needed, since even one step needs both a source and a
            // target.
            if (chain == null || chain.Length <= 1)
                throw new ApplicationException("Chain cannot be empty");
            this._fact = factory;
            _from = chain[0];
            _to = chain[chain.Length - 1];
            // The weight is taken as given; Factory passes the summed weight it computed for the
            // route.
            _weight = weight;
            this.cnvlist = new List<IAgent>();
            // For the chain emf, wmf, wmz the loop looks up emf→wmf and then wmf→wmz. Any missing
            // step throws, so a built agent always holds chain.Length − 1 agents.
            for (int i = 0; i < chain.Length - 1; ++i)
            {
                IAgent ag = factory.GetAgent(chain[i], chain[i + 1]);
                if (ag == null)
                    throw new ApplicationException("Converter from " + chain[i] + " to " + chain[i + 1] + " not implemented");
                this.cnvlist.Add(ag);
            }
        }
        #region Private
        int _weight;
        string _from;
        string _to;
        Factory _fact;
        List<IAgent> cnvlist;
        #endregion
    }
}
