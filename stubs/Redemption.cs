// Stand-in for Redemption (a paid COM library for Outlook messages).
using System;

namespace Redemption
{
    public class RDOMail
    {
        public void Import(string path, int type) { throw new NotImplementedException(); }
    }

    public class RDOSession
    {
        public RDOMail GetMessageFromMsgFile(string fileName, object create) { throw new NotImplementedException(); }
        public RDOMail CreateMessageFromMsgFile(string fileName, object messageClass, object format) { throw new NotImplementedException(); }
    }
}
