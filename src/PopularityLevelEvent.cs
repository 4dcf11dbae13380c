/*
 * Callback signature that takes one int level argument, returning nothing.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void PopularityLevelEvent(int level);
}
