/*
 * Marks objects that expose a parameterless Upgrade method; IWorld extends it.
 */
namespace SYNETOR.Online2.Interfaces
{
    public interface IUpgradeable
    {
        void Upgrade();
    }
}
