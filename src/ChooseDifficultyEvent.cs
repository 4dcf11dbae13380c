/*
 * Callback signature that receives one Game.Difficulty value as argument.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ChooseDifficultyEvent(Game.Difficulty difficulty);

}
