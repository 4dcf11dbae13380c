/*
 * Callback signature that takes no arguments and returns nothing.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public delegate void ActionEvent();
}
