/*
 * Callback that gets a boolean by reference so handler changes reach the caller.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void AnimationEvent(ref bool cancel);
}
