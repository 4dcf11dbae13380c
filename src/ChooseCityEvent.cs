/*
 * Callback signature that receives a single City instance as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ChooseCityEvent(City city);
}
