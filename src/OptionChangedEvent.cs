/*
 * Callback signature that takes a single bool argument and returns nothing.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void OptionChangedEvent(bool option);
}
