// Stand-in for BComLib (a COM HTML-to-EMF renderer that is not to be had).
using System;

namespace BComLib
{
    public class HTMLConverterClass
    {
        public void ConvertToEMF(string address, string fileName, out long hMetaFile, int sizeX, int sizeY, out int resX, out int resY)
        {
            throw new NotImplementedException();
        }
    }
}
