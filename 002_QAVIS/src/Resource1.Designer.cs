using System.Drawing;
using System.Resources;

namespace QAVIS
{
	/// <summary>
	/// Картинки кнопок (пустые заглушки) и курсор RedCross2 (байты файла .cur) из Resource1.resx.
	/// </summary>
	internal class Resource1
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new ResourceManager("QAVIS.Resource1", typeof(Resource1).Assembly);
				return resourceMan;
			}
		}

		internal static Bitmap Image1 { get { return (Bitmap)ResourceManager.GetObject("Image1"); } }
		internal static Bitmap Image2 { get { return (Bitmap)ResourceManager.GetObject("Image2"); } }
		internal static Bitmap Image3 { get { return (Bitmap)ResourceManager.GetObject("Image3"); } }
		internal static Bitmap Image4 { get { return (Bitmap)ResourceManager.GetObject("Image4"); } }
		internal static Bitmap Image5 { get { return (Bitmap)ResourceManager.GetObject("Image5"); } }
		internal static Bitmap Image7 { get { return (Bitmap)ResourceManager.GetObject("Image7"); } }
		internal static Bitmap Image8 { get { return (Bitmap)ResourceManager.GetObject("Image8"); } }
		internal static Bitmap Image10 { get { return (Bitmap)ResourceManager.GetObject("Image10"); } }
		internal static Bitmap Image11 { get { return (Bitmap)ResourceManager.GetObject("Image11"); } }
		internal static Bitmap Image12 { get { return (Bitmap)ResourceManager.GetObject("Image12"); } }
		internal static Bitmap Image13 { get { return (Bitmap)ResourceManager.GetObject("Image13"); } }
		internal static Bitmap image14 { get { return (Bitmap)ResourceManager.GetObject("image14"); } }
		internal static Bitmap Image15 { get { return (Bitmap)ResourceManager.GetObject("Image15"); } }
		internal static Bitmap Image16 { get { return (Bitmap)ResourceManager.GetObject("Image16"); } }
		internal static Bitmap Image18 { get { return (Bitmap)ResourceManager.GetObject("Image18"); } }
		internal static Bitmap Image19 { get { return (Bitmap)ResourceManager.GetObject("Image19"); } }
		internal static Bitmap Image20 { get { return (Bitmap)ResourceManager.GetObject("Image20"); } }
		internal static Bitmap Image21 { get { return (Bitmap)ResourceManager.GetObject("Image21"); } }
		internal static Bitmap Image22 { get { return (Bitmap)ResourceManager.GetObject("Image22"); } }
		internal static Bitmap Image23 { get { return (Bitmap)ResourceManager.GetObject("Image23"); } }
		internal static Bitmap Image24 { get { return (Bitmap)ResourceManager.GetObject("Image24"); } }
		internal static Bitmap Image25 { get { return (Bitmap)ResourceManager.GetObject("Image25"); } }
		internal static Bitmap Image26 { get { return (Bitmap)ResourceManager.GetObject("Image26"); } }
		internal static Bitmap Image27 { get { return (Bitmap)ResourceManager.GetObject("Image27"); } }
		internal static Bitmap Image28 { get { return (Bitmap)ResourceManager.GetObject("Image28"); } }
		internal static Bitmap Image29 { get { return (Bitmap)ResourceManager.GetObject("Image29"); } }
		internal static Bitmap Image30 { get { return (Bitmap)ResourceManager.GetObject("Image30"); } }
		internal static Bitmap Image31 { get { return (Bitmap)ResourceManager.GetObject("Image31"); } }
		internal static byte[] RedCross2 { get { return (byte[])ResourceManager.GetObject("RedCross2"); } }
	}
}
