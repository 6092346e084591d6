// Stand-in for the hidden string and number table that the program reads its texts from. The
// real table is not in this repository and is not decoded here: a string key K reads as the
// placeholder "str" + K, and every number reads as 0.
namespace Lookups
{
    public static class StringTable
    {
        public static string Get(int key) { return "str" + key; }
        public static string GetString(int key) { return Get(key); }
    }

    public static class IntLiterals
    {
        public static int GetInt(int key) { return 0; }
        public static double GetDouble(int key) { return 0; }
    }
}
