/*
 * Starts reception on the monitor's four panels and writes each data pack published as
 * DataPackEvent to an alert file in the shared root directory.
 */
namespace Monitor
{
	using System;
	using System.IO;
	using System.Windows;

	using DPackLib;
	using Monitor.Events;
	using Prism.Events;
	using Unity;

	public partial class MainWindow : Window
	{
		public MainWindow(IUnityContainer container, IEventAggregator eventAggregator)
		{
			this.InitializeComponent();
			// Fills the pilot panel's injected members before its reception starts.
			container.BuildUp(PilotPanel);
			eventAggregator.GetEvent<DataPackEvent>().Subscribe(SendBack);

			PathPanel.StartReception();
			SpeedPanel.StartReception();
			TemperaturePanel.StartReception();
			PilotPanel.StartReception();
		}

		/// <summary>
		/// Writes the pilot's message as the alert file that the Generators' pilot panel polls,
		/// "{PanelName}_rt.dat".
		/// </summary>
		private void SendBack(DataPack data)
		{
			data.DateTimeTicks = DateTime.Now.Ticks;
			// Replaces the pack's own description, so the file name always follows the pilot
			// panel.
			data.PackDescription = PilotPanel.Description;
			new BinSerializer().SerializeData(data, Path.Combine(CommonConstants.RootDir, data.PackDescription + "_rt.dat"));
		}
	}
}
