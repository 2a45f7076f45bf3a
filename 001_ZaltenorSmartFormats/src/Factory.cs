/*
 * Central registry that maps format pairs to converter agents and builds converters from them.
 * Construction registers the built-in agents. GetConverter then returns a direct agent's
 * converter, or searches the agent graph for the lightest route, wraps that route in a ChainAgent
 * and registers it. Convert and ConvertString pick a converter from extensions or format names and
 * run it. Static helpers create EvoPdf documents with common settings, and most public entry
 * points first require Activate to have been called with the matching key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Zaltenor.Toys;
using Zaltenor.SmartFormats.Agents;
using Zaltenor.SmartFormats.Accumulators;
using Zaltenor.SmartFormats.Converters;
using Zaltenor.SmartFormats.Mergers;
using EvoPdf;
using Zaltenor.SmartFormats.Converters.MSOffice;

namespace Zaltenor.SmartFormats
{
    /// <summary>
    /// Class for converting and merging doc to pdf and so on.
    /// You can enumerate thru all available converters, merger, accumulator..
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// PORT proxy server
        /// </summary>
        public static int PdfProxyPort = 0;
        /// <summary>
        /// HOST proxy server
        /// </summary>
        public static string PdfProxyHost;
        /// <summary>
        /// USER for proxy
        /// </summary>
        public static string PdfProxyUser;
        /// <summary>
        /// PASSWORD for proxy
        /// </summary>
        public static string PdfProxyPassword;
        /// <summary>
        /// Support for WebConversionViewer (use this only if you are working with WebConversionViewer))
        /// </summary>
        public bool OnlineViewerSupport;
        /// <summary>
        /// Shared by every Factory instance and keyed "from%to" as the caller spelled it. A weight
        /// cached through one instance is therefore reused by all the others, even one with a
        /// different agent set. All access goes through a lock.
        /// </summary>
        static Dictionary<string, int> weight_cache = new Dictionary<string, int>();
        /// <summary>
        /// Per-instance registration list. Its order decides which agent wins, since RegisterAgent
        /// ignores later duplicates and GetAgent returns the first match.
        /// </summary>
        List<IAgent> _agents = new List<IAgent>();
        /// <summary>
        /// Process-wide key, set by Activate and checked by CheckLicense.
        /// </summary>
        static string protect_passwd = string.Empty;
        /// <summary>
        /// Set once; CheckPDFLicense only flips it.
        /// </summary>
        static bool _pdfLicenseInited = false;
        #region ctor, activate & check license
        /// <summary>
        /// Default constructor
        /// </summary>
        public Factory(bool _OnlineViewerSupport = false)
        {
            // The flag must be set before RegisterAgents, which reads it to leave out the
            // desktop-only agents.
            OnlineViewerSupport = _OnlineViewerSupport;
            this.RegisterAgents();
        }
       
        /// <summary>
        /// Activate package mechanism. SmartFormats is now passwordprotected. So everty lib user will have to add this (paswod) routine to your project. 
        /// </summary>
        /// <param name="key">security key</param>
        /// <returns>True, if key valid</returns>
        public static bool Activate(string key)
        {
            // The key is stored even when it does not match. A later call with a wrong key
            // therefore makes CheckLicense fail again for every instance.
            protect_passwd = key;
            return protect_passwd == Properties.Resources.COPYPROTECTOR_PASSWD;
        }
        /// <summary>
        /// Insure, that package passwordprotected and passwd   configured correctly
        /// </summary>
        static void CheckLicense()
        {
            // Called at the start of Convert, GetConverter, GetDescription, EnumerateAllConverters
            // and CreateChain, and throws until Activate has stored the matching key.
            if (protect_passwd != Properties.Resources.COPYPROTECTOR_PASSWD)
                throw new System.ApplicationException("SmartFormarts is password protected: use Factory.Activate(string pwd) to set right password");
        }
        /// <summary>
        /// Initialize PDF lib in advance
        /// </summary>
        internal static void CheckPDFLicense()
        {
            // Only records that it ran; every document factory below calls it first.
            if (!_pdfLicenseInited)
            {
                _pdfLicenseInited = true;
            }
        }

        private static void HandlePDFPropeties(ref Document document)
        {
            // Every new or loaded document gets the current time as its creation date and normal
            // compression.
            document.DocumentInformation.CreationDate = DateTime.Now;
            document.CompressionLevel = PdfCompressionLevel.Normal;
        }
        #endregion

        #region New- & filled documents
        
        /// <summary>
        /// Create PDF document factory 
        /// </summary>
        /// <returns>instance of EvoPdf.Document</returns>
        public static Document CreateNewDocumentPDF()
        {
            CheckPDFLicense();
            Document doc = new Document();
            doc.LicenseKey = "YOUR_EVOPDF_LICENSE_KEY";
            HandlePDFPropeties(ref doc);
            return doc;
        }

        /// <summary>
        /// Create PDF data factory 
        /// </summary>
        /// <returns>PDF conversion data</returns>
        public static IConvData CreateNewPDFData(Zaltenor.Toys.PropertyStorage properties)
        {
            // Wraps a fresh document and flags it Default, the same flag PDFAccumulator's
            // placeholders carry.
            PDFConvData pdfData = PDFConvData.CreateFromDoc(CreateNewDocumentPDF(properties));
            pdfData.Default = true;
            return pdfData;
        }

        /// <summary>
        /// Create PDF document factory 
        /// </summary>
        /// <returns>instance of EvoPdf.Document</returns>
        public static Document CreateNewDocumentPDF(Zaltenor.Toys.PropertyStorage properties)
        {
            CheckPDFLicense();
            Document doc = null;
            try
            {
                // Either setting can select PDF/A: StandardSubset equal to "pdf/a", or the ISO key
                // equal to "true", both compared in lower case. If both match, the second creates
                // a new document that replaces the first.
                string strValue = properties["StandardSubset"].Value;
                if (!String.IsNullOrEmpty(strValue))
                    if (strValue.ToLower() == "pdf/a")
                        doc = CreateNewDocumentPDF(PdfStandardSubset.PdfA);

                strValue = properties["ISO 19005-1 (PDF/A)"].Value;
                if (!String.IsNullOrEmpty(strValue))
                    if (strValue.ToLower() == "true")
                        doc = CreateNewDocumentPDF(PdfStandardSubset.PdfA);
            }
            catch
            {
            }
            // An exception while reading, such as from null properties, leaves doc null or at the
            // value already chosen. If the ISO lookup throws after StandardSubset matched, the
            // PDF/A document is kept.
            if (doc == null)
                doc = CreateNewDocumentPDF();
            return doc;
        }

        /// <summary>
        /// Create PDF document factory with PDFA subset
        /// </summary>
        /// <returns>instance of EvoPdf.Document</returns>
        public static Document CreateNewDocumentPDF(PdfStandardSubset subset)
        {
            CheckPDFLicense();
            Document doc = new Document(subset);
            doc.LicenseKey = "YOUR_EVOPDF_LICENSE_KEY";
            HandlePDFPropeties(ref doc);
            return doc;
        }

        /// <summary>
        /// Create filled PDF document factory 
        /// </summary>
        /// <param name="pdfStream"></param>
        /// <returns>instance of EvoPdf.Document</returns>
        public static Document CreateNewDocumentPDF(Stream pdfStream)
        {
            CheckPDFLicense();
            Document doc = new Document(pdfStream);
            doc.LicenseKey = "YOUR_EVOPDF_LICENSE_KEY";
            HandlePDFPropeties(ref doc);
            return doc;
        }

        /// <summary>
        /// Create filled PDF document factory 
        /// </summary>
        /// <param name="pdfFileName"></param>
        /// <returns>instance of EvoPdf.Document</returns>
        public static Document CreateNewDocumentPDF(string pdfFileName)
        {
            CheckPDFLicense();
            Document doc = new Document(pdfFileName);
            doc.LicenseKey = "YOUR_EVOPDF_LICENSE_KEY";
            HandlePDFPropeties(ref doc);
            return doc;
        }
        #endregion

        #region Convert
        /// <summary>
        /// Converts file from one format to another
        /// </summary>
        /// <param name="pathin">path to original file</param>
        /// <param name="pathout">path to destination file, which decide format</param>
        /// <param name="ps">converting settings</param>
        /// <returns>true on success</returns>
        public bool Convert(string pathin, string pathout, PropertyStorage ps)
        {
            Factory.CheckLicense();
            // Formats come from the extensions without the dot, so "in.rtf" gives "rtf". A path
            // without an extension makes Remove throw ArgumentOutOfRangeException.
            string from = Path.GetExtension(pathin).Remove(0, 1);
            string to = Path.GetExtension(pathout).Remove(0, 1);
            from = ExtAlias.GetExt(from);
            string toExt = ExtAlias.GetExt(to);
            // The lookup uses the names returned by ExtAlias.GetExt, while the error message shows
            // the target as written.
            IConverter cnv = this.GetConverter(from, toExt);
            if (cnv == null)
                throw new NotSupportedException("Converter from " + from + " to " + to + " not found");
            // Null settings keep the converter's own properties; for a chain, the settings replace
            // those of the last step.
            if (ps != null)
                cnv.Properties = ps;
                
            IConvData iTemp = ConvData.CreateFromFile(pathin);
            // A null result from the converter fails at Save with a NullReferenceException.
            IConvData iDst = cnv.Convert(iTemp);
            try
            {
                // The finally disposes the result even if writing fails. Any exception reaches the
                // caller, so a return of true only ever means success.
                iDst.Save(pathout);
            }
            finally
            {
                if (iDst != null)
                    iDst.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Converts file from one format to another
        /// </summary>
        /// <param name="pathin">path to original file</param>
        /// <param name="pathout">path to destination file, which decide format</param>
        /// <param name="dic_properties">converting settings</param>
        /// <returns>true on success</returns>
        public bool Convert(string pathin, string pathout, Dictionary<string, string> dic_properties)
        {
            PropertyStorage ps = new PropertyStorage();
            foreach (KeyValuePair<string, string> kvp in dic_properties)
                ps.Add(kvp.Key, new Property(kvp.Value) { Dirty = true });
            return this.Convert(pathin, pathout, ps);
        }
        /// <summary>
        /// Converts file from one format to another
        /// </summary>
        /// <param name="pathin">path to original file</param>
        /// <param name="pathout">path to destination file, which decide format</param>
        /// <param name="properties">converting settings</param>
        /// <returns>true on success</returns>
        public bool Convert(string pathin, string pathout, string properties)
        {
            CheckLicense();

            Dictionary<string, string> p_props = new Dictionary<string, string>();
            // Entries are split on ';' and trimmed, then split on '='. Only pairs with exactly two
            // parts are kept, and later keys overwrite earlier ones. For "a=1; b=2;c" the
            // dictionary gets a→1 and b→2, and "c" is skipped. Inner spaces stay, so "a = 1" gives
            // the key "a " and the value " 1".
            string[] arrprops = properties.Split(";".ToCharArray());
            foreach (string prop in arrprops)
            {
                string[] arpr = prop.Trim().Split("=".ToCharArray());
                if (arpr.Length == 2)
                    p_props[arpr[0]] = arpr[1];
            }
            return this.Convert(pathin, pathout, p_props);
        }
        /// <summary>
        /// Converts string provided
        /// </summary>
        /// <param name="src">converted string</param>
        /// <param name="from">original format</param>
        /// <param name="to">destination format</param>
        /// <returns>the converted string; null when the conversion failed</returns>
        public string ConvertString(string src, string from, string to)
        {
            // The result stays empty when no converter exists, which tells it apart from the null
            // returned after a failed conversion.
            string res = string.Empty;
            IConverter cnv = this.GetConverter(from, to);
            if (cnv != null)
            {
                try
                {
                    MemoryStream istr = new MemoryStream();
                    IConvData iTemp;
                    using (StreamWriter sw = new StreamWriter(istr, System.Text.Encoding.UTF8))
                    {
                        sw.Write(src);
                        sw.Flush();
                        iTemp = ConvData.CreateFromStream(istr);
                        // Conversion happens inside the writer's using block, because disposing
                        // the StreamWriter also closes istr.
                        iTemp = cnv.Convert(iTemp);
                    }
                    using (iTemp)
                    {
                        StreamReader sr = null;
                    
                        // The converted data is read from its stream when its status says so and
                        // otherwise from the file it names, both as UTF-8.
                        if ((iTemp.Status & ConvDataState.Stream) != 0)
                            sr = new StreamReader(iTemp.Stream, System.Text.Encoding.UTF8);
                        else
                            sr = new StreamReader(iTemp.FileName, System.Text.Encoding.UTF8);
                    
                        using (sr)
                        {
                            res = sr.ReadToEnd();
                        }
                    }
                }
                catch
                {
                    // A failed conversion gives null, so it is not taken for an empty result.
                    res = null;
                }
            }
            return res;
        }
        #endregion
        #region Converter
        /// <summary>
        /// Get the converter from one format to another format
        /// </summary>
        /// <param name="from">original format</param>
        /// <param name="to">destination format</param>
        /// <returns>IConverter  interface</returns>
        public IConverter GetConverter(string from, string to)
        {
            CheckLicense();
            from = ExtAlias.GetExt(from);
            to = ExtAlias.GetExt(to);
            IConverter cnv = null;
            // A direct agent is tried first, and the route search runs only when none is
            // registered.
            IAgent agent = GetAgent(from, to);
            if (agent != null)
                cnv = agent.Create();
            if (cnv == null)
            {
                int weight = 0;
                string[] types = this.CreateChain(from, to, out weight);
                // A route of exactly two formats is a direct step, already covered above, so only
                // longer routes become a ChainAgent.
                if (types.Length > 2)
                {
                    ChainAgent ag = new ChainAgent(types, weight, this);
                    // Registering the chain lets the next request for the same pair take the
                    // direct path. It also makes the pair an edge in later route searches and
                    // enumerations.
                    this.RegisterAgent(ag);
                    cnv = ag.Create();
                }
            }
            // Any pair without another converter still gets a Zip converter when the target is
            // zip.
            if (cnv == null && to.Equals("zip"))
            {
                cnv = new Zip();
            }
            return cnv;
        }
        /// <summary>
        /// Get decription for convertion from one format to another
        /// </summary>
        /// <param name="from">original format</param>
        /// <param name="to">destination format</param>
        /// <returns>string description</returns>
        public string GetDescription(string from, string to)
        {
            CheckLicense();
            from = ExtAlias.GetExt(from);
            to = ExtAlias.GetExt(to);
            string description = string.Empty;

            // Unlike in GetConverter, the route found here is not registered.
            foreach (IAgent agent in _agents)
                if (String.Compare(agent.From, from, true) == 0 && String.Compare(agent.To, to, true) == 0)
                {
                    description = agent.Description;
                    break;
                }
            if (String.IsNullOrEmpty(description))
            {
                int weight = 0;
                string[] types = this.CreateChain(from, to, out weight);
                if (types.Length > 2)
                {
                    ChainAgent ag = new ChainAgent(types, weight, this);
                    description = ag.Description;
                }
            }
            if (String.IsNullOrEmpty(description))
                description = "<NOT FOUND>";
            return description;
        }
        /// <summary>
        /// Enumerate all registered converters
        /// </summary>
        /// <returns>KeyValuePair string format collection</returns>
        public KeyValuePair<string, string>[] EnumerateAllConverters()
        {
            CheckLicense();
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            // Includes any chain agents that GetConverter has registered so far.
            foreach (IAgent agent in _agents)
                list.Add(new KeyValuePair<string, string>(agent.From, agent.To));
            return list.ToArray();
        }
        /// <summary>
        /// List available converters
        /// </summary>
        /// <param name="from">original format</param>
        /// <returns>formats</returns>
        public string[] EnumerateConvertersFrom(string from)
        {
            List<string> list = new List<string>();
            // Format names are compared case-insensitively but are not passed through ExtAlias,
            // and no key check is made here.
            foreach (IAgent agent in _agents)
                if (String.Compare(agent.From, from, true) == 0)
                    list.Add(agent.To);
            return list.ToArray();
        }
        /// <summary>
        /// List available converters
        /// </summary>
        /// <param name="from">original format</param>
        /// <returns>formats</returns>
        public string[] EnumerateConvertersFromEx(string from)
        {
            from = ExtAlias.GetExt(from);
            List<string> list = new List<string>();
            // The start format is seeded so the walk never adds it again through a cycle, and it
            // is removed afterwards. "zip" is always appended because GetConverter falls back to
            // Zip for any source. With agents a→b and b→c the result is [b, c, zip].
            list.Add(from);
            this.HandleEnumConverterEx(from, ref list);
            list.RemoveAt(0);
            list.Add("zip");
            return list.ToArray();
        }
        /// <summary>
        /// Create chain converters
        /// </summary>
        /// <param name="from">original format</param>
        /// <param name="to">destination format</param>
        /// <param name="weight">weight of converting</param>
        /// <returns>list of formats</returns>
        string[] CreateChain(string from, string to, out int weight)
        {
            CheckLicense();
            List<string> chain = new List<string>();
            List<List<string>> chains = new List<List<string>>();
            this.HandleChain(ref chains, ref chain, from, to);
            // Picks the lightest route. Among equal weights the route with fewer formats wins, and
            // on a full tie the first route found is kept. With the weights registered here, emf,
            // wmf, wmz costs 1 + 0 = 1.
            int min_weight = int.MaxValue;
            int min_count = int.MaxValue;
            List<string> min_list = null;
            foreach (List<string> t in chains)
            {
                int calcWeight = this.CalcChainWeight(t);
                if (calcWeight <= min_weight)
                    if ((t.Count < min_count && calcWeight == min_weight) || calcWeight < min_weight)
                    {
                        min_list = t;
                        min_weight = calcWeight;
                        min_count = t.Count;
                    }
            }
            // With no route, the result is an empty array and the weight stays int.MaxValue.
            weight = min_weight;
            if (min_list == null)
                return new string[0];
            else
                return min_list.ToArray();
        }
        /// <summary>
        /// Depth-first search over the shared chain list with backtracking. A format with a direct
        /// edge to the target ends that branch: the target is appended and true is returned, and
        /// the caller copies the chain into chains, then removes the target and the step again.
        /// Formats already in chain are skipped, so no route repeats a format. At the top level a
        /// direct edge is not copied into chains, which is why callers search only after GetAgent
        /// has failed.
        /// </summary>
        bool HandleChain(ref List<List<string>> chains, ref List<string> chain, string from, string to)
        {
            chain.Add(from);
            List<string> available = new List<string>(this.EnumerateConvertersFrom(from));
            if (available.Exists(s => String.Compare(s, to, true) == 0))
            {
                chain.Add(to);
                return true;
            }
            foreach (string s in available)
            {
                if (!chain.Contains(s))
                {
                    if (this.HandleChain(ref chains, ref chain, s, to))
                    {
                        chains.Add(new List<string>(chain));
                        chain.Remove(to);
                    }
                    chain.Remove(s);
                }
            }
            return false;
        }
        int CalcChainWeight(List<string> chain)
        {
            int w = 0;
            // The lock guards the static cache shared by all instances. A pair with no agent makes
            // the whole route cost int.MaxValue, which is returned from inside the lock.
            lock (weight_cache)
            for (int i = 0; i < chain.Count - 1; i++)
            {
                // For the route emf, wmf, wmz this reads the keys "emf%wmf" and then "wmf%wmz".
                string key = chain[i] + "%" + chain[i + 1];
                int weight;
                if (weight_cache.TryGetValue(key, out weight))
                    w += weight;
                else
                {
                    IAgent agent = this.GetAgent(chain[i], chain[i + 1]);
                    if (agent == null)
                        return int.MaxValue;
                    w += agent.Weight;
                    weight_cache[key] = agent.Weight;
                }
            }
            return w;
        }
        /// <summary>
        /// Linear scan returning the first agent whose pair matches case-insensitively; ChainAgent
        /// and the route weighing both rely on it.
        /// </summary>
        internal IAgent GetAgent(string from, string to)
        {
            foreach (IAgent agent in _agents)
                if (String.Compare(agent.From, from, true) == 0 && String.Compare(agent.To, to, true) == 0)
                    return agent;
            return null;
        }
        bool HandleEnumConverterEx(string from, ref List<string> list)
        {
            // Adds every format reachable from the given one, in depth-first order, and the list
            // doubles as the visited set. The return value tells whether anything new was added,
            // and callers ignore it.
            bool res = false;
            List<string> available = new List<string>(this.EnumerateConvertersFrom(from));
            foreach (string s in available)
            {
                if (!list.Contains(s))
                {
                    list.Add(s);
                    this.HandleEnumConverterEx(s, ref list);
                    res = true;
                }
            }
            return res;
        }
        void RegisterAgents()
        {
            // Raster, vector, compression and HTML-to-EMF agents are registered only without
            // online viewer support.
            if (!OnlineViewerSupport)
            {
                //EMF to raster
                this.RegisterAgent(new Emf2RasterAgent(System.Drawing.Imaging.ImageFormat.Bmp));
                this.RegisterAgent(new Emf2RasterAgent(System.Drawing.Imaging.ImageFormat.Png));
                this.RegisterAgent(new Emf2RasterAgent(System.Drawing.Imaging.ImageFormat.Tiff));
                this.RegisterAgent(new Emf2RasterAgent(System.Drawing.Imaging.ImageFormat.Jpeg));
                this.RegisterAgent(new Emf2RasterAgent(System.Drawing.Imaging.ImageFormat.Gif));
                //raster to raster
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Gif, System.Drawing.Imaging.ImageFormat.Bmp));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Gif, System.Drawing.Imaging.ImageFormat.Png));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Gif, System.Drawing.Imaging.ImageFormat.Tiff));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Gif, System.Drawing.Imaging.ImageFormat.Jpeg));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Bmp));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Png));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Tiff));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Gif));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Gif));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Png));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Tiff));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Jpeg));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Imaging.ImageFormat.Bmp));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Imaging.ImageFormat.Gif));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Imaging.ImageFormat.Tiff));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Png, System.Drawing.Imaging.ImageFormat.Jpeg));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Tiff, System.Drawing.Imaging.ImageFormat.Bmp));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Tiff, System.Drawing.Imaging.ImageFormat.Png));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Tiff, System.Drawing.Imaging.ImageFormat.Gif));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Tiff, System.Drawing.Imaging.ImageFormat.Jpeg));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Icon, System.Drawing.Imaging.ImageFormat.Bmp));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Icon, System.Drawing.Imaging.ImageFormat.Png));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Icon, System.Drawing.Imaging.ImageFormat.Gif));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Icon, System.Drawing.Imaging.ImageFormat.Jpeg));
                this.RegisterAgent(new RasterAgent(System.Drawing.Imaging.ImageFormat.Icon, System.Drawing.Imaging.ImageFormat.Tiff));
                //EMF <-> WMF
                this.RegisterAgent(new Emf2WmfAgent());
                this.RegisterAgent(new Wmf2EmfAgent());
                //RTF to EMF
                this.RegisterAgent(new Rtf2EmfAgent());
                //GZIP
                this.RegisterAgent(new UniAgent<GUnzip>("wmz", "wmf"));
                this.RegisterAgent(new UniAgent<GUnzip>("emz", "emf"));
                this.RegisterAgent(new UniAgent<Gzip>("wmf", "wmz"));
                this.RegisterAgent(new UniAgent<Gzip>("emf", "emz"));
                //HTML <-> EMF
                this.RegisterAgent(new UniAgent<Html2Emf>("html", "emf", (int)ConversionWeights.DOCUMENT_TO_VECTOR));
                this.RegisterAgent(new UniAgent<Html2Emf>("mht", "emf", (int)ConversionWeights.DOCUMENT_TO_VECTOR));
            }

            #region <<<<<<<<<<<<<<<<<<<<<<<< Image2Pdf Agents >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
            // These pdf and html agents are registered in both modes.
            this.RegisterAgent(new Image2PdfAgent("png"));
            this.RegisterAgent(new Image2PdfAgent("tif"));
            this.RegisterAgent(new Txt2PdfAgent());
            this.RegisterAgent(new MSG2PdfAgent());
            this.RegisterAgent(new EML2PdfAgent());
            this.RegisterAgent(new UniAgent<Html2Pdf>("html", "pdf"));
            this.RegisterAgent(new UniAgent<Mht2Pdf>("mht", "pdf"));
            #endregion

            #region <<<<<<<<<<<<<<<<<<<<<<<< HTML >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>
            this.RegisterAgent(new UniAgent<Rtf2Html>("rtf", "html"));
            this.RegisterAgent(new UniAgent<Txt2Html>("txt", "html"));
            #endregion

            if (!OnlineViewerSupport)
            {
                this.RegisterAgent(new UniAgent<Html2Txt>("html", "txt", (int)ConversionWeights.DOCUMENT_TO_TEXT));
                this.RegisterAgent(new Pdf2TxtAgent());
                // The three helpers run inside one try. A failure in the Word helper therefore
                // also skips Excel and PowerPoint, and the error is swallowed.
                try
                {
                    HelperWord.Register(this);
                    HelperExcel.Register(this);
                    HelperPowerPoint.Register(this);
                }
                catch { }

            }
        }
        internal void RegisterAgent(IAgent agent)
        {
            try
            {
                // The first agent for a pair wins, and a later one with the same pair in any
                // letter case is ignored. Any exception, such as from a null agent, is swallowed.
                if (this.GetAgent(agent.From, agent.To) != null)
                    return;
                this._agents.Add(agent);
            }
            catch { }
        }
        #endregion
        #region Merger & Accumulator
        /// <summary>
        /// Supported merger's formats
        /// </summary>
        /// <param name="type">expected format</param>
        /// <returns>IMerger interface</returns>
        public IMerger GetMerger(string type)
        {
            // The resolved type is compared in lower case. Each call returns a new merger, and pdf
            // gets a new temporary folder every time.
            type = ExtAlias.GetExt(type);
            if (type.ToLower() == "txt")
                return new MergerTxt();
            if (type.ToLower() == "pdf")
                return new MergerPdf(Zaltenor.Toys.TempFolder.CreateFolder());
            if (type.ToLower() == "png")
                return new MergerBitmap(System.Drawing.Imaging.ImageFormat.Png);
            if (type.ToLower() == "jpg")
                return new MergerBitmap(System.Drawing.Imaging.ImageFormat.Jpeg);
            if (type.ToLower() == "bmp")
                return new MergerBitmap(System.Drawing.Imaging.ImageFormat.Bmp);
            if (type.ToLower() == "gif")
                return new MergerBitmap(System.Drawing.Imaging.ImageFormat.Gif);
            if (type.ToLower() == "tif")
                return new MergerBitmap(System.Drawing.Imaging.ImageFormat.Tiff);
            if (type.ToLower() == "html")
                return new MergerHtml();
            if (type.ToLower() == "emf")
                return new MergerEmf();
            // Unsupported types give null.
            return null;
        }               
        /// <summary>
        /// All available merger formats
        /// </summary>
        /// <returns>string array of available formats</returns>
        public string[] EnumerateAllMergers()
        {
            // Names the same types that GetMerger handles.
            return new string[] { "txt", "pdf", "png", "jpg", "bmp", "gif", "tif", "html","emf" };
        }
        /// <summary>
        /// Supported documents types for accumulating
        /// </summary>
        /// <param name="type">expected format</param>
        /// <returns>interface IAccumulator</returns>
        public static IAccumulator GetAccumulator(string type)
        {
            // Only pdf has an accumulator; any other type gives null.
            type = ExtAlias.GetExt(type);
            if (type.ToLower() == "pdf")
                return new PDFAccumulator();
            return null;
        }
        /// <summary>
        /// All available accumulator formats
        /// </summary>
        /// <returns>array of available formats</returns>
        public static string[] EnumerateAllAccumulators()
        {
            return new string[] { "pdf" };
        }
        #endregion
        #region DefaultProperties
        /// <summary>
        /// Receive default properties for format
        /// </summary>
        /// <param name="format">gived format</param>
        /// <returns>properties for convertation</returns>
        public static PropertyStorage DefaultProperties(string format)
        {
            PropertyStorage ps = new PropertyStorage();
            format = ExtAlias.GetExt(format);
            // The switch compares the resolved name as it is, without lower-casing it as GetMerger
            // does. An unknown format yields an empty storage.
            switch (format)
            {
                case "png":
                    RasterConverter.FillDefaultProperties(ps, System.Drawing.Imaging.ImageFormat.Png);
                    break;
                case "jpg":
                    RasterConverter.FillDefaultProperties(ps, System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
                case "bmp":
                    RasterConverter.FillDefaultProperties(ps, System.Drawing.Imaging.ImageFormat.Bmp);
                    break;
                case "gif":
                    RasterConverter.FillDefaultProperties(ps, System.Drawing.Imaging.ImageFormat.Gif);
                    break;
                case "tif":
                    RasterConverter.FillDefaultProperties(ps, System.Drawing.Imaging.ImageFormat.Tiff);
                    break;
                case "html":
                    ps.Add("Title", new Property(string.Empty, "HTML document title (tag <TITLE>)"));
                    break;
                case "pdf":
                    PDFConverter.FillDefaultProperties(ps);
                    break;
                default:
                    break;
            }
            return ps;
        }
        #endregion
    }
}
