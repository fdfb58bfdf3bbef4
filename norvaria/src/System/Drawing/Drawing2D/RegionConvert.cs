/*
 * Builds a Region covering every pixel of a bitmap's bounds except those in a list of "xxxx,yyyy "
 * entries that names the transparent pixels. ConvertFromTransparentBitmap scans the pixels with
 * GetPixel and writes that list to a text file on the first call for a filename. Later calls read
 * the list back, so the scan runs only once per file. Rows with no listed pixel are added as one
 * full-width rectangle instead of pixel by pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections;
using System.IO;

namespace System.Drawing.Drawing2D
{
	public class RegionConvert
	{
		public static System.Drawing.Region RegionFromString(System.Drawing.Bitmap imageRegion, string inRegionDescription) 
		{
			GraphicsUnit unit = GraphicsUnit.Pixel;
			RectangleF bounds = imageRegion.GetBounds(ref unit);

			int iWidth = Convert.ToInt32(bounds.Width);
			int iHeight = Convert.ToInt32(bounds.Height);

			Hashtable ht = new System.Collections.Hashtable();
			Hashtable htWholeLines = new Hashtable();

			GraphicsPath path = new GraphicsPath();

		
			int i, j;

			// Each entry is "xxxx,yyyy " (10 characters); the last one may lack its space, so an
			// entry is read while its 9 characters are there.
			for(j = 0; (j + 9) <= inRegionDescription.Length; )
			{
				// For example, "0003,0010 " gives x 3 and y 10 and is stored under the key "10,3"
				// and the row "10"; a repeated entry makes Hashtable.Add throw.
				i = Convert.ToInt32(inRegionDescription.Substring(j, 4));
				j += 5;
				int k = Convert.ToInt32(inRegionDescription.Substring(j, 4));
				j += 5;
				ht.Add(k.ToString() + "," + i.ToString(), null);
				if(!htWholeLines.ContainsKey(k.ToString()))
					htWholeLines.Add(k.ToString(), null);
				
			}
			// A row with no listed pixel goes in as one full-width rectangle; any other row adds
			// each unlisted pixel as a 1×1 rectangle.
			for(j = 0; j < iHeight; j++)
			{
				if(htWholeLines.ContainsKey(j.ToString()))
				{
					for(i = 0; i < iWidth; i++)
					{
						if(!ht.ContainsKey(j.ToString() + "," + i.ToString()))
							path.AddRectangle(new Rectangle(i, j, 1, 1));

					}
				}
				else
				{
					path.AddRectangle(new Rectangle(0, j, iWidth, 1));
				}
			}
			Region myRegion = new Region(path);
			path.Dispose();
			return myRegion;
		}

		public static System.Drawing.Region ConvertFromTransparentBitmap(System.Drawing.Bitmap imageRegion, System.Drawing.Color transparentColor, string filename) 
		{
			int i,j,k,l;
			GraphicsUnit unit = GraphicsUnit.Pixel;
			RectangleF bounds = imageRegion.GetBounds(ref unit);

			int iWidth = Convert.ToInt32(bounds.Width);
			int iHeight = Convert.ToInt32(bounds.Height);

			Hashtable ht = new System.Collections.Hashtable();
			Hashtable htWholeLines = new Hashtable();

			GraphicsPath path = new GraphicsPath();

			// The first call for a filename builds the path straight from the pixels and writes
			// the transparent ones; later calls use the bitmap only for its size.
			if (!File.Exists(filename+".txt")) 
			{
				StreamWriter sw = File.AppendText(filename+".txt");
				for(i = 0; i < iHeight; i++)
					for(j = 0; j < iWidth; j++)
						if(imageRegion.GetPixel(j,i) != transparentColor)
							path.AddRectangle(new Rectangle(j, i, 1, 1));
						else
						{
							// Written as x,y, each padded to four digits, which is the layout the
							// reading loop parses.
							sw.Write( j.ToString().PadLeft(4, '0') + "," + i.ToString().PadLeft(4, '0') + " ");
							sw.Flush();
						}
				sw.Close();
			}
			else
			{
				StreamReader sr = File.OpenText(filename+".txt");
				string regionText = sr.ReadToEnd();
				sr.Close();
				// Same format and the same 9-character rule as in RegionFromString.
				for(j = 0; (j + 9) <= regionText.Length; )
				{
					// Same parsing as RegionFromString: k is the column and l is the row.
					k = Convert.ToInt32(regionText.Substring(j, 4));
					j += 5;
					l = Convert.ToInt32(regionText.Substring(j, 4));
					j += 5;
					ht.Add(l.ToString() + "," + k.ToString(), null);
					if(!htWholeLines.ContainsKey(l.ToString()))
						htWholeLines.Add(l.ToString(), null);
				}
				for(j = 0; j < iHeight; j++)
				{
					if(htWholeLines.ContainsKey(j.ToString()))
					{
						for(i = 0; i < iWidth; i++)
						{
							if(!ht.ContainsKey(j.ToString() + "," + i.ToString()))
								path.AddRectangle(new Rectangle(i, j, 1, 1));
						}
					}
					else
					{
						path.AddRectangle(new Rectangle(0, j, iWidth, 1));
					}
				}
			}
			Region myRegion = new Region(path);
			path.Dispose();
			return myRegion;
		}
	}
}
