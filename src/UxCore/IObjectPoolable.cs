namespace UxCore
{
    /// <summary>
    /// A component of a pooled object that is told when ObjectPoolManager hands the object out:
    /// PoolAwake at once, PoolStart at the end of that frame.
    /// </summary>
    public interface IObjectPoolable
    {
        void PoolAwake();

        void PoolStart();
    }
}
