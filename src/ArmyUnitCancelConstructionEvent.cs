/*
 * Callback taking a construction queue and an opera unit type.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ArmyUnitCancelConstructionEvent(ConstructionQueue queue, Game.OperaUnitType unit);
}
