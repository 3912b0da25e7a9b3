// clsLanguage: a language (Windows language ID, code such as "en", name and flag image) of the UI texts
// or of an application.
using System;
using System.Drawing;
using System.IO;

namespace EPControl
{
	public class clsLanguage
	{
		public int LangID;
		public string LangCode = "";
		public string LangName = "";
		private byte[] imageBytes;
		private Image image;

		public clsLanguage()
		{
		}
		/// <summary>The flag image as stored (null when none).</summary>
		public byte[] ImageBytes
		{
			get { return imageBytes; }
		}
		/// <summary>The flag image (null when none).</summary>
		public Image LangImage
		{
			get { return image; }
		}
		/// <summary>Sets the flag image from its stored bytes.</summary>
		public void LoadImage(byte[] data)
		{
			if(data != null && data.Length == 0)
				data = null;
			imageBytes = data;
			image = ParseImage(data);
		}
		/// <summary>The image stored in data; null when data is empty or not an image.</summary>
		public static Image ParseImage(byte[] data)
		{
			if(data == null || data.Length == 0)
				return null;
			try
			{
				using(MemoryStream ms = new MemoryStream(data))
				{
					// A copy is made so that the image does not depend on the stream.
					using(Image img = Image.FromStream(ms))
					{
						return new Bitmap(img);
					}
				}
			}
			catch(ArgumentException)
			{
				return null;
			}
		}
		public override string ToString()
		{
			return LangName;
		}
	}
}
