/*
 * Callback signature that receives a single UnitsAnimations instance as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void UnitEvent(UnitsAnimations unit);
}
