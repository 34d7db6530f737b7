// Stand-in for Unity's Animator: the component that plays a character's animations; nothing
// is animated here, only its presence is looked up.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
    }
}
