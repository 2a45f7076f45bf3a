/*
 * Plain data holders: AccumulatorFilesInfo keeps a linked list of AccumulatorTempFileInfo records,
 * each storing a file path, a mail item, a busy flag and a list of embedded attachment strings,
 * with no logic beyond get and set.
 */
using System;
using System.Collections.Generic;
using Zaltenor.Mail;

namespace Zaltenor.SmartFormats
{
    public class AccumulatorFilesInfo
    {
        public LinkedList<AccumulatorTempFileInfo> filesList = new LinkedList<AccumulatorTempFileInfo>();
    }

    public class AccumulatorTempFileInfo
    {
        //сам путь к файлу
        private string filePath;
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private IMailItem mailItem;
        public IMailItem MailItem
        {
            get { return mailItem; }
            set { mailItem = value; }
        }

        private bool busy;
        public bool Busy
        {
            get { return busy; }
            set { busy = value; }
        }

        /// <summary>
        /// Starts empty, so the getter returns a non-null list until a setter assigns null.
        /// </summary>
        private List<String> embedAttachList = new List<String>();
        public List<String> EmbedAttachList
        {
            get { return embedAttachList; }
            set { embedAttachList = value; }
        }
    }
}
