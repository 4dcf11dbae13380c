/*
 * Callback signature that takes one float volume argument, returning nothing.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void VolumeChangedEvent(float volume);
}
