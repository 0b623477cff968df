namespace Monitor
{
	using System.Windows;

	using Prism.Events;
	using Unity;

	public partial class App : Application
	{
		/// <summary>
		/// One container, holding the one EventAggregator, builds the main window and its panels.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			IUnityContainer container = new UnityContainer();
			container.RegisterInstance<IEventAggregator>(new EventAggregator());
			container.Resolve<MainWindow>().Show();
		}
	}
}
