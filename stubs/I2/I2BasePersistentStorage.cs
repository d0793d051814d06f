// Stand-in for I2 Localization's I2BasePersistentStorage (library, rebuilt): the base that src's custom storage extends; nothing calls it.
namespace I2.Loc
{
    public class I2BasePersistentStorage
    {
    }
}
