/*
 * Callback signature that receives one Game.OperaUnitType value as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public	delegate void ChooseArmyUnitEvent(Game.OperaUnitType unit);
}
