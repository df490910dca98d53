/*
 * Declares IBindable, implemented by Slot, which requires a readable and writable SlotId.
 */
using ProtoBuf;


namespace DriftwoodIsland.Data
{
	public interface IBindable {
		int SlotId { get; set; }
	}
}
