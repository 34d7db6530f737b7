// Stand-in for BepInEx's bootstrap namespace (the chainloader); the plug-in imports it without
// calling into it.
namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
    }
}
