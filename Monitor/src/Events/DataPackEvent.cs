namespace Monitor.Events
{
	using DPackLib;
	using Prism.Events;

	/// <summary>
	/// A data pack sent back from the Monitor to the Generators.
	/// </summary>
	public class DataPackEvent : PubSubEvent<DataPack>
	{
	}
}
