/// <summary>
/// Counts instances in a shared static counter; the finalizer that brings the count to zero clears
/// the shared SYNETOR connection, and Dispose does nothing.
/// </summary>
class Cleaner : System.IDisposable
{
    public Cleaner()
    {
        System.Threading.Interlocked.Increment(ref count);
    }

    public static int count = 0;

    ~Cleaner()
    {
        if (System.Threading.Interlocked.Decrement(ref count) == 0)
        {
            SYNETORGlobals.ClearConnection();
        }
    }

    public void Dispose()
    {

    }
}
