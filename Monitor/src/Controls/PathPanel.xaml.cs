/*
 * A user control that shows travel progress along a drawn track. Once StartReception runs, a 100
 * ms dispatcher timer reads a data file named after Description on each tick. Each pack shortens a
 * remaining distance that starts at 305 by half its Data value. The remaining distance then picks
 * one of 1000 points sampled along the `track` path, and the indicator moves to that point.
 * Description must be set before StartReception, because that call builds the file path and
 * samples the track.
 */
namespace Monitor.Controls
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using System.Windows.Threading;

	using DPackLib;

	public partial class PathPanel : UserControl
    {
		private DispatcherTimer resTimer;

		public string Description { get; set; }
		private string dataPath { get; set; }
		private BinSerializer serializer { get; set; }

		/// <summary>
		/// Starts at the full distance of 305, which ReadData also uses as the divisor when mapping
		/// distance to a track point.
		/// </summary>
		private double remain = 305;
		private double location = 0;
		/// <summary>
		/// Pixel offsets (this one and yShift) added to the sampled point when placing the
		/// indicator on the canvas.
		/// </summary>
		private double xShift = -3;
		private double yShift = 26;

		/// <summary>
		/// Points sampled in order from the start of the track, so index 0 is the start.
		/// </summary>
		private List<Point> PathPointsList = new List<Point>();

		public PathPanel()
        {
            this.InitializeComponent();
        }

		public void StartReception()
		{
			DescriptionTxt.Text = Description;
			dataPath = System.IO.Path.Combine(CommonConstants.RootDir, Description + ".dat");
			serializer = new BinSerializer();
			
			CreateTimer();

			PathPointsList = GetPathPoints(track);
		}

		private void CreateTimer()
		{
			resTimer = new DispatcherTimer
			{
				Interval = TimeSpan.FromMilliseconds(100)
			};

			resTimer.Tick += ResTimer_Tick;
			resTimer.Start();
		}

		private void ResTimer_Tick(object sender, EventArgs e)
		{
			ReadData();
		}

		private List<Point> GetPathPoints(Path path)
		{
			Point point, tangent;
			List<Point> points = new List<Point>();
			// Flattens curves into line segments within an absolute tolerance of 0.01 before
			// sampling.
			PathGeometry pathGeometry = path.Data.GetFlattenedPathGeometry(0.01, ToleranceType.Absolute);

			// Samples fractions 0, 0.001 … 0.999, so the path's exact end point at fraction 1 is
			// not included.
			for (int i = 0; i < 1000; i++)
			{
				pathGeometry.GetPointAtFractionLength(i / 1000f, out point, out tangent);				
				points.Add(point);
			}

			return points;
		}
		
		private void ReadData()
		{
			DataPack data = serializer.DeSerializeData(dataPath);

			// When no pack is read, the display keeps its previous values.
			if (data is null) return;

			InfoTxt.Text = data.Message;
			
			// Age of the pack in milliseconds, taken from the pack's timestamp ticks and the local
			// clock.
			DelayTxt.Text = "Delay: " + new TimeSpan(DateTime.Now.Ticks - data.DateTimeTicks).TotalMilliseconds.ToString("0") + " ms";

			// Distance only shrinks while positive, and a final step can leave it slightly
			// negative.
			if (remain > 0)
			{
				remain = remain - data.Data / 2;
			}

			PathTxt.Text = $"{remain.ToString("0")} km to final";
			// Maps 305..0 onto indices -1..999: 305 gives -1, 152.5 gives 499, and 0 gives 999.
			int pointIndex = (int)(999 - (remain / 305 * 1000));
			// Keeps the index within the list bounds, for example when remain is negative and the
			// raw index passes 999.
			pointIndex = Math.Max(0, Math.Min(pointIndex, PathPointsList.Count - 1));
			Point point = PathPointsList[pointIndex];
			Canvas.SetLeft(CarIndicator, point.X + xShift);
			Canvas.SetTop(CarIndicator, point.Y + yShift);
			CarIndicator.PointToScreen(point);
		}
	}
}
