// Stand-in for the game's interaction: the Hoverable and Interactable interfaces the player's
// look and use key reach, and Petable, the component of a tame creature the player can pet.
using System.Runtime.CompilerServices;
using UnityEngine;

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class Petable : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "";
    public EffectList m_petEffect = new EffectList();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverName() => Localization.instance.Localize(m_name);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => GetHoverName() + "\n[<color=yellow><b>E</b></color>] Pet";

    /// <summary>A press pets the creature and plays the pet effect; holding the key does nothing more.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold) return false;
        m_petEffect.Create(transform.position, transform.rotation);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}
