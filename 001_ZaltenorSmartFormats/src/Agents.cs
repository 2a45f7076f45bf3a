/*
 * Describes the conversion routes between file formats. Each agent reports a source format, a
 * target format, a description and an integer weight taken from ConversionWeights, and Create
 * builds a fresh converter on each call. MSOfficeAgent passes creation to MSOfficeHelper, and the
 * fixed agents each build one converter class. ChainAgent links several routes: it asks a Factory
 * for a converter for each adjacent pair of formats and joins them in a ConverterChain. From and
 * To are plain strings, and MSOfficeAgent's weight compares To against lowercase names.
 */
using System;
using System.IO;
using Zaltenor.Toys;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats
{
    /// <summary>
    /// Several members share a value, for example RASTER_TO_PDF, TEXT_TO_VECTOR,
    /// DOCUMENT_TO_DOCUMENT and LOST_TRASPARENT are all 1, so agents can only tell weights apart by
    /// the integer the cast produces.
    /// </summary>
    internal enum ConversionWeights
    {
        LOSSLESS = 0,
        RASTER_TO_PDF = 1,
        RASTER_TO_JPG = 2,
        VECTOR_TO_RASTER = 5,
        TEXT_TO_VECTOR = 1,
        TEXT_TO_RASTER = 5,
        DOCUMENT_TO_DOCUMENT = 1,
        DOCUMENT_TO_RICHTEXT = 2,
        DOCUMENT_TO_VECTOR = 3,
        DOCUMENT_TO_TEXT = 3,
        LOST_TRASPARENT = 1
    }

    /// <summary>
    /// Create may return null: ChainAgent does so when it has no factory or a step has no
    /// converter, and MSOfficeAgent passes on MSOfficeHelper's null for an unknown source format.
    /// </summary>
    internal interface IAgent
    {
        string Description { get; }
        string From { get; }
        string To { get; }
        int Weight { get; }

        IConverter Create();
    }

    namespace Agents
    {
        internal class MSOfficeAgent : IAgent
        {
            private string _from;
            private string _to;

            /// <summary>
            /// The formats are stored as given. Description upper-cases them, but Weight compares
            /// To with lowercase literals, so a target of "PDF" falls through to the
            /// DOCUMENT_TO_DOCUMENT weight.
            /// </summary>
            internal MSOfficeAgent(string from, string to) 
            {
                _from = from;
                _to = to;
            }

            public string Description
            {
                get
                {
                    return ( _from.ToUpper() + " to " + _to.ToUpper() + " converter (MS Office file converter)" );
                }
            }

            public string From
            {
                get
                {
                    return _from;
                }
            }

            public string To
            {
                get
                {
                    return _to;
                }
            }

            /// <summary>
            /// Example: To "txt" gives 3, "pdf" or "xps" gives 3, "rtf" gives 2, and any other
            /// target such as "docx" gives 1.
            /// </summary>
            public int Weight
            {
                get
                {
                    if ( To == "txt" )
                        return (int)ConversionWeights.DOCUMENT_TO_TEXT;
                    if (To == "pdf" || To == "xps")
                        return (int)ConversionWeights.DOCUMENT_TO_VECTOR;
                    if ( To == "rtf" )
                        return (int)ConversionWeights.DOCUMENT_TO_RICHTEXT;
					
					return (int)ConversionWeights.DOCUMENT_TO_DOCUMENT;
                }
            }

            /// <summary>
            /// MSOfficeHelper picks the Word, Excel or PowerPoint helper from the source format and
            /// returns null when none of them lists it.
            /// </summary>
            public IConverter Create()
            {
			    return Converters.MSOffice.MSOfficeHelper.Create(_from, _to);
            }
        }

        internal class ChainAgent : IAgent
        {
            private string[] chain = null;
            private Factory fac = null;
            /// <summary>
            /// Starts at int.MaxValue and keeps that value when the constructor rejects a chain
            /// that is too short.
            /// </summary>
            private int weight = int.MaxValue;

            /// <summary>
            /// A chain with fewer than three entries, which is fewer than two conversion steps, is
            /// replaced by three "invalid" names, and the supplied weight is dropped. A null chain
            /// throws at chain.Length. The factory is stored in either case.
            /// </summary>
            internal ChainAgent(string [] chain, int weight, Factory fac)
            {
                if (chain.Length < 3)
                {
                    this.chain = new string[] { "invalid", "invalid", "invalid" };
                }
                else
                {
                    this.chain = chain;
                    this.weight = weight;
                }
                this.fac = fac;
            }

            /// <summary>
            /// Example: a chain {"doc", "pdf", "jpg"} gives "Compound [ DOC PDF JPG ] converter".
            /// </summary>
            public string Description
            {
                get
                {
                    string descr = "Compound [ ";
                    foreach (string s in chain)
                    {
                        descr += (s.ToUpper() + " ");
                    }

                    descr += "] converter";
                    return descr;
                }
            }

            public string From
            {
                get
                {
                    return chain[0];
                }
            }

            public string To
            {
                get
                {
                    return chain[chain.Length - 1];
                }
            }

            public int Weight
            {
                get
                {
                    return weight;
                }
            }

            /// <summary>
            /// With three entries the loop runs twice, for doc→pdf and then pdf→jpg. If any pair
            /// has no converter, the whole chain yields null rather than a partial chain.
            /// </summary>
            public IConverter Create()
            {
                if (fac == null)
                    return null;
                
				ConverterChain cc = new ConverterChain();
				
				for(int i = 0; i < chain.Length - 1; i++)
                {
                    IConverter c = fac.GetConverter(chain[i], chain[i+1]);
                    if (c != null)
                        cc.AddConverter(c);
                    else
                        return null;
                }

                return cc;
            }
        }

        /// <summary>
        /// Fixed txt→pdf route with weight TEXT_TO_VECTOR, which is 1.
        /// </summary>
        internal class Txt2PdfAgent : IAgent
        {
            public string Description
            {
                get
                {
                    return "TXT to PDF converter (Adobe Portable Document Format)";
                }
            }
            public string From
            {
                get
                {
                    return "txt";
                }
            }
            public string To
            {
                get
                {
                    return "pdf";
                }
            }

            public int Weight
            {
                get
                {
                    return (int)ConversionWeights.TEXT_TO_VECTOR;
                }
            }

            public IConverter Create()
            {
                return new Txt2Pdf();
            }
        }

        /// <summary>
        /// The eml→pdf route creates Msg2Pdf, which imports .eml input and opens other input as
        /// .msg.
        /// </summary>
        internal class EML2PdfAgent : IAgent
        {
            public string Description
            {
                get
                {
                    return "EML to PDF converter";
                }
            }

            public string From
            {
                get
                {
                    return "eml";
                }
            }

            public string To
            {
                get
                {
                    return "pdf";
                }
            }

            public int Weight
            {
                get
                {
                    return (int)ConversionWeights.DOCUMENT_TO_VECTOR;
                }
            }

            public IConverter Create()
            {
                return new Msg2Pdf();
            }
        }

        /// <summary>
        /// Fixed rtf→emf route, weighted as TEXT_TO_VECTOR (1).
        /// </summary>
        internal class Rtf2EmfAgent : IAgent
        {
            public string Description
            {
                get
                {
                    return "RTF to EMF converter";
                }
            }

            public string From
            {
                get
                {
                    return "rtf";
                }
            }

            public string To
            {
                get
                {
                    return "emf";
                }
            }

            public int Weight
            {
                get
                {
                    return (int)ConversionWeights.TEXT_TO_VECTOR;
                }
            }

            public IConverter Create()
            {
                return new Rtf2Emf();
            }
        }
    }
}
