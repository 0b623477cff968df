/*
 * A user control that polls a data file named after Description every 100 ms and keeps a scrolling
 * log of the newest received messages. A message is logged only when its text differs from the
 * previous one. The send button wraps the typed text in a pack and publishes it through the
 * injected event aggregator. StartReception must be called after Description is set.
 */
namespace Monitor.Controls
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;

	using DPackLib;
	using Monitor.Events;
	using Prism.Events;
	using Unity;

	public partial class PilotPanel : UserControl
    {
		private DispatcherTimer resTimer;
		/// <summary>
		/// Oldest first, and trimmed to at most 20 entries.
		/// </summary>
		private List<string> messageList = new List<string>();

		/// <summary>
		/// Set by Unity property injection, and the send handler tolerates it being null.
		/// </summary>
		[Dependency]
		public IEventAggregator EventAggregator { get; set; }
		public string Description { get; set; }
		private string dataPath { get; set; }
		private BinSerializer serializer { get; set; }
		private string lastMessage { get; set; }

		public PilotPanel()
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

			// Skips a pack that repeats the previous message, so the delay text also updates only
			// when a new message arrives.
			if (data is null || lastMessage == data.Message) return;

			lastMessage = data.Message;

			messageList.Add(data.Message);
			if (messageList.Count > 20)
			{
				// Reverses, takes 20 and reverses back, which keeps the 20 newest in their
				// original order and drops the oldest entry.
				messageList = messageList.AsEnumerable().Reverse().Take(20).Reverse().ToList();
			}

			PilotText.Text = string.Join("\r\n", messageList.ToArray());
			PilotText.ScrollToEnd();
			DelayTxt.Text = "Delay: " + new TimeSpan(DateTime.Now.Ticks - data.DateTimeTicks).TotalMilliseconds.ToString("0") + " ms";
		}
		private void BtnSendMessage_Click(object sender, RoutedEventArgs e)
		{
			// Only IsReturned and Message are set, and the other fields keep their defaults.
			DataPack data = new DataPack
			{
				IsReturned = true,
				Message = MessageText.Text
			};

			// Nothing is published when no aggregator was injected.
			EventAggregator?.GetEvent<DataPackEvent>().Publish(data);
		}
	}
}
