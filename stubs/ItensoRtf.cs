// Stand-in for Itenso.Rtf (RTF parser, interpreter, HTML and image converters).
// Only the types and members that Rtf2Html calls. Filled in by the RTF to HTML work.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Itenso.Rtf
{
    public interface IRtfGroup { }
    public interface IRtfDocument { }

    public interface IRtfVisualImageAdapter
    {
        string ResolveFileName(int index, ImageFormat format);
    }

    public interface IRtfConvertedImageInfo
    {
        string FileName { get; }
    }
}

namespace Itenso.Rtf.Support
{
    public class RtfSource
    {
        public RtfSource(Stream stream) { throw new NotImplementedException(); }
    }

}

namespace Itenso.Rtf.Parser
{
    public class RtfParserListenerStructureBuilder
    {
        public IRtfGroup StructureRoot { get { throw new NotImplementedException(); } }
    }

    public class RtfParser
    {
        public RtfParser(RtfParserListenerStructureBuilder listener) { throw new NotImplementedException(); }
        public bool IgnoreContentAfterRootGroup { get; set; }
        public void Parse(Itenso.Rtf.Support.RtfSource source) { throw new NotImplementedException(); }
    }
}

namespace Itenso.Rtf.Interpreter
{
    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(IRtfGroup rtfDocument, object settings, Itenso.Rtf.Converter.Image.RtfImageConverter imageConverter)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Itenso.Rtf.Converter.Image
{
    public class RtfVisualImageAdapter : IRtfVisualImageAdapter
    {
        public RtfVisualImageAdapter(string fileNamePattern, ImageFormat format) { throw new NotImplementedException(); }
        public string ResolveFileName(int index, ImageFormat format) { throw new NotImplementedException(); }
    }

    public class RtfImageConvertSettings
    {
        public RtfImageConvertSettings(IRtfVisualImageAdapter imageAdapter) { throw new NotImplementedException(); }
        public string ImagesPath { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public class RtfImageConverter
    {
        public RtfImageConverter(RtfImageConvertSettings settings) { throw new NotImplementedException(); }
        public IList<IRtfConvertedImageInfo> ConvertedImages { get { throw new NotImplementedException(); } }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertSettings(IRtfVisualImageAdapter imageAdapter) { throw new NotImplementedException(); }
        public string CharacterSet { get; set; }
        public string Title { get; set; }
        public string ImagesPath { get; set; }
        public bool UseNonBreakingSpaces { get; set; }
    }

    public class RtfHtmlConverter
    {
        public RtfHtmlConverter(IRtfDocument rtfDocument) { throw new NotImplementedException(); }
        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings) { throw new NotImplementedException(); }
        public string Convert() { throw new NotImplementedException(); }
        protected virtual void BeginParagraph() { throw new NotImplementedException(); }
        protected virtual void EndParagraph() { throw new NotImplementedException(); }
        protected virtual void RenderBrTag() { throw new NotImplementedException(); }
    }
}
