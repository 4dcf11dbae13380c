/*
 * Two-valued enum with explicit numbers Opera zero and Tutorial one.
 */
namespace MELTAZO
{
	public enum IndexType
	{
		Opera = 0,
		Tutorial = 1,
	}
}
