/*
 * Callback signature that receives one Game.CityType value as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void CityTypeChangeEvent(Game.CityType city_type);

}
