class Cleaner : System.IDisposable
{
    public Cleaner()
    {
        ++count;
    }

    public static int count = 0;

    ~Cleaner()
    {
        --count;
        if (count == 0)
        {
            SYNETORGlobals.ClearConnection();
        }
    }

    public void Dispose()
    {

    }
}
