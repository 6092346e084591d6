// Stand-in for the licence helper (msapp) that ConstantsDll.efl names. It stands in for the
// licence server, which can't be reached here, so it refuses every request: it prints nothing
// and exits with 46, the code its callers read as "the licence server refused the request".
namespace Msapp
{
    static class Program
    {
        static int Main(string[] args)
        {
            return 46;
        }
    }
}
