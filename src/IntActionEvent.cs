/*
 * Callback signature that takes a single int argument and returns nothing.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void IntActionEvent(int arg);
}
