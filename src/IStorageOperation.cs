namespace TaichiHome.Controls
{
    public interface IStorageOperation
    {
        void GetAvailableSize(ref AvailableSize size);
    }
}
