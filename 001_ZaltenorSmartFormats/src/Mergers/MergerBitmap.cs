/*
 * Merges two images into one by stacking the first above the second on a background fill, with an
 * optional vertical gap and a horizontal alignment for the narrower image. The result is encoded
 * in the format chosen at construction. Merge reads the property values through HandleProperties
 * on every call, so changes to Properties apply to the next merge.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.IO;
using Zaltenor.Toys;
using System.Globalization;

namespace Zaltenor.SmartFormats.Mergers
{
	class MergerBitmap : MergerBase
	{
		#region Align enum
		enum Align
		{
			Left,
			Center,
			Right
		};
		#endregion

		int _margin = 0;
		Align _align = Align.Left;
		/// <summary>
		/// Holds the target format, the JPEG quality and the output bitmap; Merge replaces its
		/// Image on each call.
		/// </summary>
		ImageProcessor _imgprc = new ImageProcessor();
		System.Drawing.Color _color = Color.White;

		public MergerBitmap(ImageFormat dest_format)
		{
			Initialize(dest_format);
		}

		/// <summary>
		/// Merge two images
		/// </summary>
		/// <param name="doc1"></param>
		/// <param name="doc2"></param>
		/// <returns></returns>
		public override IConvData Merge(IConvData doc1, IConvData doc2)
		{
			ImageProcessor img1 = ImageProcessor.LoadFromImage(doc1);
			ImageProcessor img2 = ImageProcessor.LoadFromImage(doc2);

			HandleProperties();
			//decide new image size
			int width = Math.Max(img1.Image.Width, img2.Image.Width);
			// The canvas is as wide as the wider input and tall enough for both plus the margin;
			// for example 100x50 over 60x30 with margin 10 gives 100x90, and the second image
			// starts at y 60.
			int height = img1.Image.Height + img2.Image.Height + _margin;
			int x1 = 0;
			int y1 = 0;
			int x2 = 0;
			int y2 = img1.Image.Height + _margin;
			//calc position of less image
			if (img1.Image.Width < img2.Image.Width)
			{
				x1 = CalcPosition(img2.Image.Width, img1.Image.Width);
			}
			else
			{
				x2 = CalcPosition(img1.Image.Width, img2.Image.Width);
			}

			//create new image and draw
			_imgprc.Image = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(_imgprc.Image);
			g.Clear(_color);
			g.DrawImage(img1.Image, x1, y1);
			g.DrawImage(img2.Image, x2, y2);
			g.Dispose();
			img1.Dispose();
			img2.Dispose();

			//save to stream and return ConvData
			MemoryStream st = new MemoryStream();
			_imgprc.Save(st);
			return ConvData.CreateFromStream(st);
		}

		/// <summary>
		/// Calc position of less image using strategy
		/// </summary>
		/// <param name="w1"></param>
		/// <param name="w2"></param>
		/// <returns>x coordinate</returns>
		int CalcPosition(int w1, int w2)
		{
			int ret = 0;
			// Left keeps the default 0; for widths 100 and 60, Center gives 20 and Right gives 40.
			switch (_align)
			{
				case Align.Center:
					ret = Math.Abs(w1 - w2) / 2;
					break;
				case Align.Right:
					ret = Math.Abs(w1 - w2);
					break;
			}
			return ret;
		}

		/// <summary>
		/// Setup converter according destination format
		/// </summary>
		/// <param name="dest_format"></param>
		void Initialize(ImageFormat dest_format)
		{
			_imgprc.ImageFormat = dest_format;
			if (ImageFormat.Jpeg == dest_format)
			{
				Properties.Add("Quality", new Property(_imgprc.JpegQuality, "Jpeg quality in % [must be between 0 and 100]"));
			}
			Properties.Add("Margin", new Property(0,"Margin is space in pixels between images"));
			string[] winAlignValues = new string[] { "LEFT", "CENTER", "RIGHT" };
			Properties.Add("Align", new Property(0,winAlignValues,"Specify where to place image with less size"));
			Properties.Add("Background", new Property("#FFFFFF", "Backgroud color #RRGGBB hex-value (red/green/blue), typical using FFFFFF for white or html-style #FFFFFF"));
		}

		void HandleProperties()
		{
			#region Handle Margin
			if (!string.IsNullOrEmpty(Properties["Margin"].Value))
			{
				int margin = 0;
				if (int.TryParse(Properties["Margin"].Value, out margin))
				{
					_margin = margin;
				}
			}
			#endregion
			#region handle align
			string al = Properties["Align"].Value;
			if(!string.IsNullOrEmpty(al))
			{
				// Comparison goes through ToLower, so LEFT, Center and right all match; any other
				// non-empty text falls back to Left, while an empty value keeps the previous
				// alignment.
				if(al.ToLower() == "left")
				{
					_align = Align.Left;
				}else if(al.ToLower() == "center")
				{
					_align = Align.Center;
				}else if(al.ToLower() == "right")
				{
					_align = Align.Right;
				}else
				{
					_align = Align.Left;
				}
			}
			#endregion
			#region Handle Jpeg Quality
			if (!string.IsNullOrEmpty(Properties["Quality"].Value))
			{
				//if jpeg quality is given use it
				int jpegQuality = 0;
				if (int.TryParse(Properties["Quality"].Value, out jpegQuality))
				{
					_imgprc.JpegQuality = jpegQuality;
				}
			}
			#endregion
			#region Handle Background

			//creates color from background property
			string colorHexStr = this.Properties["Background"].Value;
			if (!string.IsNullOrEmpty(colorHexStr))
			{
				// Named colors such as Red are tried first; otherwise a leading # is dropped and
				// the rest is parsed as hex.
				Color clr = Color.FromName(colorHexStr);
				if(!clr.IsKnownColor)
				{
					//try parse RRGGBB
					if(colorHexStr[0] == '#')
					{
						colorHexStr = colorHexStr.Remove(0,1);
					}

					int colorValue;
					if(int.TryParse(colorHexStr,NumberStyles.HexNumber,null,out colorValue))
					{
						// A six-digit hex value like FF8000 parses with alpha 0, so FromArgb with
						// 255 makes it opaque: red 255, green 128, blue 0.
						clr = System.Drawing.Color.FromArgb(255, Color.FromArgb(colorValue));
					}else // wrong color string
					{
						// Unparsable text falls back to white; an empty Background keeps the
						// previous color.
						clr = Color.White;
					}
				}
				_color = clr;
			}
			#endregion
		}
	}
}
