/*
 * Callback signature that receives one Game.ProfessionType value as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ProfessionEvent(Game.ProfessionType profession);
}
