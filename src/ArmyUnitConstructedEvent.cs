/*
 * Callback taking a construction queue and the opera unit type.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ArmyUnitConstructedEvent(ConstructionQueue queue, Game.OperaUnitType unit);
}
