/*
 * Converts RTF to HTML with the Itenso RTF library. The input is parsed into a group tree and an
 * image folder is chosen. The tree is then interpreted into a document, writing embedded images as
 * PNG files when a folder exists. The document is rendered as HTML by a subclassed converter, and
 * the text is written as UTF-8 into a memory stream. Each stage catches its own exceptions and
 * returns null, which makes Convert return null. The chosen folder and the include_images flag are
 * instance fields, set by EnsureDestinationDirectory and read by the two later stages.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Text;

using Itenso.Rtf;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Support;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Converter.Html;

using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters
{
    class Rtf2Html : BaseConverter
    {
        string out_path;
        private bool include_images = true;

        public Rtf2Html()
        {
            Properties = (PropertyStorage)Factory.DefaultProperties("html").Clone();
            Properties.Add("ImagesOutPath", new Property(string.Empty, Property.ValueType.Folder,
                                                         Localizer.Desc_ImagesOutPath));
            Properties.Add("ImagesFileNamePattern", new Property(string.Empty, Localizer.Desc_ImagesFileNamePattern));
        }

        
        public override IConvData Convert(IConvData data)
        {
            IConvData html_stream = null;
            IRtfGroup rtfBlock = ParseRtf(data);
            if (rtfBlock != null)
            {
                EnsureDestinationDirectory(data);
                string fileNamePattern = Properties.GetPropertyValue("ImagesFileNamePattern");
                // "{0}{1}" is appended to the user's pattern, so "img" becomes "img{0}{1}", whose
                // placeholders the image adapter fills for each image.
                fileNamePattern += "{0}{1}";
                RtfVisualImageAdapter imageAdapter =
                    new RtfVisualImageAdapter(fileNamePattern, ImageFormat.Png);

                IRtfDocument document = InterpretRtf(rtfBlock, imageAdapter);
                string htmlText = ConvertHmtl(document, imageAdapter);
                // Null or empty HTML, which includes every failed stage, gives a null result.
                if (!String.IsNullOrEmpty(htmlText))
                {
                    MemoryStream mem_dest = new MemoryStream();
                    // Encoding.UTF8 makes the writer emit a byte-order mark first. The writer is
                    // flushed but not disposed, so mem_dest stays open for the result.
                    StreamWriter writer = new StreamWriter(mem_dest, System.Text.Encoding.UTF8);
                    writer.Write(htmlText);
                    writer.Flush();
                    html_stream = ConvData.CreateFromStream(mem_dest);
                }
            }
            return html_stream;        
        }

        private IRtfGroup ParseRtf(IConvData data)
        {
            IRtfGroup rtfStructure;
            try
            {
                RtfParserListenerStructureBuilder structureBuilder = new RtfParserListenerStructureBuilder();
                RtfParser parser = new RtfParser(structureBuilder);
                parser.IgnoreContentAfterRootGroup = true; // performance issue if binary data is polluting the data source stream

                // File input is read whole into memory before parsing.
                parser.Parse(new RtfSource((data.Status & ConvDataState.Stream) != 0 ? data.Stream : new MemoryStream(File.ReadAllBytes(data.FileName))));
                rtfStructure = structureBuilder.StructureRoot;

            }
            catch (Exception)
            {
                return null;
            }
            return rtfStructure;
        }

        /// <summary>
        /// An empty ImagesOutPath falls back to the input file's folder. That folder is saved back
        /// into the properties, so later conversions by this instance reuse it. With no folder at
        /// all, images are turned off. CreateDirectory then throws on the empty path, and the catch
        /// sets the same flag.
        /// </summary>
        private void EnsureDestinationDirectory(IConvData data)
        {
            // Each conversion starts with images on, whatever the last one decided.
            include_images = true;
            try
            {
                out_path = Properties.GetPropertyValue("ImagesOutPath");

                if (String.IsNullOrEmpty(out_path))
                {
                    if ((data.Status & ConvDataState.File) != 0)
                    {
                        out_path = Path.GetDirectoryName(data.FileName);
                        this.Properties.SetPropertyValue("ImagesOutPath", out_path);
                    }
                    if (String.IsNullOrEmpty(out_path))
                    {
                        include_images = false;
                    }
                }

                if (!Directory.Exists(out_path))
                {
                    Directory.CreateDirectory(out_path);
                }
            }
            catch (Exception)
            {
                include_images = false;
            }
        }      

        private IRtfDocument InterpretRtf(IRtfGroup rtfStructure, IRtfVisualImageAdapter imageAdapter)
        {
            IRtfDocument document;

            try
            {
                RtfImageConverter imageConverter = null;

                // With no usable folder no image converter is made, and BuildDoc receives null, so
                // images are not written.
                if (include_images)
                {
                    RtfImageConvertSettings convertSettings = new RtfImageConvertSettings(imageAdapter);
                    // destination is .NET friendly path name
                    convertSettings.ImagesPath = out_path;
                    // set default background color
                    convertSettings.BackgroundColor = Color.White;

                    imageConverter = new RtfImageConverter(convertSettings);
                }

                document = RtfInterpreterTool.BuildDoc(rtfStructure, null, imageConverter);

                // The names of the image files written are published in an ExtractedImages
                // property.
                if (imageConverter != null && imageConverter.ConvertedImages.Count > 0)
                {
                    List<string> images = new List<string>();
                    foreach (IRtfConvertedImageInfo info in imageConverter.ConvertedImages)
                    {
                        images.Add(info.FileName);
                    }
                    Properties.Add("ExtractedImages", new Property(images.ToArray(), Localizer.Desc_ExtractedImages));
                }
            }
            catch (Exception)
            {
                return null;
            }
            return document;
        }  

        private string ConvertHmtl(IRtfDocument rtfDocument, IRtfVisualImageAdapter imageAdapter)
        {
            string html;
            try
            {
                RtfHtmlConvertSettings convertSettings = new RtfHtmlConvertSettings(imageAdapter);
                // The UTF8 character set matches the encoding of the writer in Convert.
                convertSettings.CharacterSet = "UTF8";
                convertSettings.Title = Properties.GetPropertyValue("Title");
                convertSettings.ImagesPath = out_path;

                convertSettings.UseNonBreakingSpaces = true;

                MyRtfHtmlConverter htmlConverter = new MyRtfHtmlConverter(rtfDocument, convertSettings);
                html = htmlConverter.Convert();       
            }
            catch (Exception)
            {
                return null;
            }
            return html;
        }
    }

    /// <summary>
    /// Renders nothing at a paragraph's start and a br tag at its end, so paragraphs come out as
    /// lines separated by line breaks rather than as paragraph elements.
    /// </summary>
    public class MyRtfHtmlConverter : RtfHtmlConverter
    {
        public MyRtfHtmlConverter(IRtfDocument rtfDocument)
            : base(rtfDocument)
        { }

        public MyRtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
            : base(rtfDocument, settings)
        { }

        protected override void BeginParagraph()
        {}

        protected override void EndParagraph()
        {
            RenderBrTag();
        }
    }
}
