/*
 * A user control that polls a data file named after Description every 100 ms and drives a speed
 * gauge from it. Each pack adds 20 × Data to a simulated speed until it passes 300. The speed then
 * falls by the same step until it reaches 0, and the cycle repeats. StartReception must be called
 * after Description is set.
 */
namespace Monitor.Controls
{
	using System;
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;
	
	using DPackLib;

	public partial class SpeedPanel : UserControl
    {
		private DispatcherTimer resTimer;

		public string Description { get; set; }
		private BinSerializer serializer { get; set; }
		private string dataPath { get; set; }

		/// <summary>
		/// tempSpeed and maxSpeedReached persist across ticks, and the flag marks the falling
		/// phase.
		/// </summary>
		private double tempSpeed = 0;
		private bool maxSpeedReached = false;

		public SpeedPanel()
        {
            this.InitializeComponent();
        }

		public void StartReception()
		{
			DescriptionTxt.Text = Description;
			dataPath = Path.Combine(CommonConstants.RootDir, Description + ".dat");
			serializer = new BinSerializer();

			CreateTimer();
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

		private void ReadData()
		{
			DataPack data = serializer.DeSerializeData(dataPath);

			if (data is null) return;
			
			InfoTxt.Text = data.Message;
			
			DelayTxt.Text = "Delay: " + new TimeSpan(DateTime.Now.Ticks - data.DateTimeTicks).TotalMilliseconds.ToString("0") + " ms";

			if (maxSpeedReached)
			{
				// Example: at 310 with Data 5 the speed falls to 210.
				tempSpeed = tempSpeed - (data.Data * 20);
				if (tempSpeed <= 0)
				{
					// Clamped at 0, and switches back to the rising phase.
					tempSpeed = 0;
					maxSpeedReached = false;
				}
			}
			else
			{
				tempSpeed = tempSpeed + (data.Data * 20);
				// The speed can overshoot the threshold, for example 290 plus 20 × 1 gives 310.
				if (tempSpeed > 300)
				{
					maxSpeedReached = true;
				}
			}

			SpeedNeedle.Value = tempSpeed;
			SpeedTxt.Text = tempSpeed.ToString("0") + " km/h";
		}
    }
}
