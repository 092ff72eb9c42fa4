/*
 * Draws a print DataSet onto Graphics pages through an XmlPen, one page per DrawPage call.
 * StartDrawing must come first: it creates the pen, keeps the dataset and orientation, and hands
 * over the layout template and the embedded schema path. SetScalingFactor fixes the scale from the
 * page rectangle, and DrawPage applies scale and orientation before each page. The caller loops
 * while isNextPageAvailable is true, and Dispose releases both the pen and the dataset it was
 * given.
 */
using System;
using System.Data;
using System.Drawing;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen
{
	internal class XmlPenDrawing : IDisposable
	{
		/// <summary>
		/// Stays 1 until SetScalingFactor runs.
		/// </summary>
		private float scalingFactor = 1f;

		private const string XmlPenLayoutSchemaResourcePath = "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.XmlPenSchema.xsd";

		private const float MinimalPageHeight = 300f;

		private const float MinimalPageWidth = 200f;

		private bool disposed;

		private XmlPen xmlPen;

		private DataSet dataSet;

		private bool landscape;

		public bool IsNextPageAvailable
		{
			get
			{
				return xmlPen != null && xmlPen.IsNextPageAvailable;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		public bool StartDrawing(DataSet dataset, bool isLandscape, string layoutTemplatePath)
		{
			xmlPen = new XmlPen();
			dataSet = dataset;
			landscape = isLandscape;
			bool result = xmlPen.StartDrawing(dataSet, layoutTemplatePath, "ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.XmlPenSchema.xsd");
			return result;
		}

		public void DrawPage(Graphics gr, RectangleF pageSize, out bool isNextPageAvailable)
		{
			if (xmlPen != null)
			{
				xmlPen.ScalingFactor = scalingFactor;
				xmlPen.Landscape = landscape;
				xmlPen.DrawPage(gr, pageSize);
			}
			isNextPageAvailable = IsNextPageAvailable;
		}

		public float GetCalculatedScalingFactor()
		{
			return scalingFactor;
		}

		internal void SetScalingFactor(Graphics gr, RectangleF rect)
		{
			scalingFactor = GetScalingFactor(gr, landscape, rect);
		}

		/// <summary>
		/// Raises each side to its minimum: a 150 by 250 rectangle becomes 200 by 300, and larger
		/// sizes pass unchanged.
		/// </summary>
		internal RectangleF CorrectPageSize(RectangleF rect)
		{
			if (rect.Height < 300f)
			{
				rect.Height = 300f;
			}
			if (rect.Width < 200f)
			{
				rect.Width = 200f;
			}
			return rect;
		}

		/// <summary>
		/// Divides the page size by a reference width of 826.3333 and height of 1169.3333, swapped
		/// for landscape. It snaps any ratio within about 5% of 1 to exactly 1, then takes the
		/// smaller ratio so the layout fits both ways. For portrait 850 by 1100, 850 / 826.3333 ≈
		/// 1.029 snaps to 1, while 1100 / 1169.3333 ≈ 0.941 stays, so the result is 0.941.
		/// </summary>
		protected float GetScalingFactor(Graphics gr, bool isLandscapeOrientation, RectangleF pageSize)
		{
			float scalingFactor;
			if (!isLandscapeOrientation)
			{
				float val = pageSize.Width / 826.3333f;
				if (val > 0.95f && val < 1.05f)
				{
					val = 1f;
				}
				float val2 = pageSize.Height / 1169.3333f;
				if ((double)val2 > 0.9499999992549419 && (double)val2 < 1.050000000745058)
				{
					val2 = 1f;
				}
				scalingFactor = Math.Min(val, val2);
			}
			else
			{
				float val3 = pageSize.Width / 1169.3333f;
				if (val3 > 0.95f && val3 < 1.05f)
				{
					val3 = 1f;
				}
				float val4 = pageSize.Height / 826.3333f;
				if ((double)val4 > 0.9499999992549419 && (double)val4 < 1.050000000745058)
				{
					val4 = 1f;
				}
				scalingFactor = Math.Min(val3, val4);
			}
			return scalingFactor;
		}

		/// <summary>
		/// Also disposes the dataset passed to StartDrawing, so the caller must not use it
		/// afterwards.
		/// </summary>
		private void Dispose(bool disposing)
		{
			lock (this)
			{
				if (disposing && !disposed)
				{
					if (xmlPen != null)
					{
						xmlPen.Dispose();
					}
					xmlPen = null;
					if (dataSet != null)
					{
						dataSet.Dispose();
					}
					dataSet = null;
				}
				disposed = true;
			}
		}
	}
}
