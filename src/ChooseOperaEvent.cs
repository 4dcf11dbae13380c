/*
 * Callback signature that receives one Game.OperaType value as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ChooseOperaEvent(Game.OperaType opera);
}
