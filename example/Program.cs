// The start: the host's part, what Unity and the scene would do.
public static class Program
{
    public static int Main(string[] _args)
    {
        return 0;
    }
}
