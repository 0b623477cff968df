/*
 * Contract for a data channel view model with a settable name and integer kind.
 */
namespace Monitor.Interfaces
{
	public interface IDataChannelViewModel
	{
		string Denomination { get; set; }
		int Kind { get; set; }
	}
}
