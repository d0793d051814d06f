/*
 * Subclass of I2BasePersistentStorage that adds and overrides nothing.
 */
namespace I2.Loc
{
	public class I2CustomPersistentStorage : I2BasePersistentStorage
	{

	}
}
