/*
 * Declares the delegate that writes a mail to an HTML file, and BrCumbElem, a node that links a
 * label to its parent so that a chain of nodes prints as a root-first path joined with "->".
 */
using System;
using System.Collections.Generic;
using System.Text;
using Redemption;
using System.Windows.Forms;
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Msg2Pdf invokes this with the target HTML path, the loaded mail and a new empty list.
    /// </summary>
    public delegate void ExportToHTMLDelegate(string filename, RDOMail mail, List<string> mailBody);

    public class BrCumbElem
    {
        #region Public properties
        public string Label { get; set; }

        public BrCumbElem Parent { get; set; }
        #endregion

        #region Constructor
        public BrCumbElem(string label, BrCumbElem parent)
        {
            this.Label = label;
            this.Parent = parent;
        }
        #endregion

        #region Override ToString()
        /// <summary>
        /// Walks the parent links up to the root and reverses the result so the root comes first.
        /// For example, a node "Mail" whose parent is "Inbox" prints "Inbox-&gt;Mail", and a node
        /// with no parent prints only its own label.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            List<BrCumbElem> list = new List<BrCumbElem>();

            for (BrCumbElem be = this; be != null; be = be.Parent)
                list.Add(be);

            list.Reverse();

            bool isFirst = true;

            foreach (BrCumbElem be in list)
            {
                if (!isFirst)
                    str.Append("->");
                str.Append(be.Label);

                isFirst = false;
            }

            return str.ToString();

        }
        #endregion
    }
}
