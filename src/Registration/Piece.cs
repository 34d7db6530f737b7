using HarmonyLib;
using BepInEx.Configuration;
using WelveNor.Patches;

namespace WelveNor.Registration
{
    /// <summary>
    /// RegisterAll forwards to RegisterWelveNor, whose body is empty, so no pieces are
    /// added.
    /// </summary>
    public static class Piece
    {
        public static void RegisterAll(string bundleName)
        {
            RegisterWelveNor(bundleName);
        }
        
        static void RegisterWelveNor(string bundleName)
        {
        }
    }
}
