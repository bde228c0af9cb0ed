// The start: a console program that does the host app's part and no more.
namespace HostApp
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
