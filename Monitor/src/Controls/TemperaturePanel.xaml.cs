/*
 * A user control that polls a data file named after Description every 100 ms and drives a
 * temperature bar. Each pack adds 5 × Data to a simulated temperature until it passes 120. The
 * temperature then falls by the same step until it reaches 0, and the cycle repeats.
 * StartReception must be called after Description is set.
 */
namespace Monitor.Controls
{
	using System;
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;
	
	using DPackLib;

    public partial class TemperaturePanel : UserControl
    {
		private DispatcherTimer resTimer;

		public string Description { get; set; }
		private string dataPath { get; set; }
		private BinSerializer serializer { get; set; }

		/// <summary>
		/// temperature and maxTemperatureReached persist across ticks, and the flag marks the
		/// cooling phase.
		/// </summary>
		private double temperature = 0;
		private bool maxTemperatureReached = false;

		public TemperaturePanel()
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

			if (maxTemperatureReached)
			{
				// Example: at 125 with Data 4 the temperature falls to 105.
				temperature = temperature - (data.Data * 5);
				if (temperature <= 0)
				{
					// Clamped at 0, and switches back to heating.
					temperature = 0;
					maxTemperatureReached = false;
				}
			}
			else
			{
				temperature = temperature + (data.Data * 5);
				// The temperature can overshoot the threshold, for example 118 plus 5 × 1 gives
				// 123.
				if (temperature > 120)
				{
					maxTemperatureReached = true;
				}
			}
		
			TemperatureBar.Value = temperature;
			TemperatureTxt.Text =  temperature.ToString("0") + " °C";
		}
	}
}
