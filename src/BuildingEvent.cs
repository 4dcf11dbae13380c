/*
 * Callback signature that receives a single Building instance as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void BuildingEvent(Building building);
}
