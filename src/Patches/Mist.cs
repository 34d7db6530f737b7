/*
 * Declares an empty internal class named Mist with no members.
 */
namespace WelveNor.Patches
{
    internal class Mist
    {
    }
}
