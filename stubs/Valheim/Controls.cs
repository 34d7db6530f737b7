// Stand-in for the game's player input: ZInput (named buttons read from Unity's Input, each of
// which can be reset for the rest of a frame), PlayerController (turns the buttons into the
// player's controls while the player takes input), and the player's controls, attack and use.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class ZInput
{
    private static readonly Dictionary<string, KeyCode> s_buttons = new Dictionary<string, KeyCode>
    {
        { "Attack", KeyCode.Mouse0 },
        { "SecondaryAttack", KeyCode.Mouse2 },
        { "Menu", KeyCode.Escape },
        { "Escape", KeyCode.Escape },
    };

    private static readonly Dictionary<string, int> s_resetFrame = new Dictionary<string, int>();

    private static bool Readable(string name, out KeyCode key) =>
        s_buttons.TryGetValue(name, out key) && !(s_resetFrame.TryGetValue(name, out int frame) && frame == Time.frameCount);

    public static bool GetButton(string name) => Readable(name, out KeyCode key) && Input.GetKey(key);
    public static bool GetButtonDown(string name) => Readable(name, out KeyCode key) && Input.GetKeyDown(key);

    /// <summary>The button reads as released for the rest of this frame.</summary>
    public static void ResetButtonStatus(string name) => s_resetFrame[name] = Time.frameCount;
}

public class PlayerController : MonoBehaviour
{
    private Player m_character;

    private void Awake() => m_character = GetComponent<Player>();

    /// <summary>Runs each frame (the game does it in FixedUpdate): no controls while the player takes no input.</summary>
    private void Update()
    {
        if (m_character != Player.m_localPlayer) return;
        if (!TakeInput())
        {
            m_character.SetControls(false, false);
            return;
        }
        m_character.SetControls(ZInput.GetButton("Attack"), ZInput.GetButton("SecondaryAttack"));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TakeInput() => !TextInput.IsVisible() && !Menu.IsVisible() && !InventoryGui.IsVisible();
}

public partial class Player
{
    public bool m_attack;
    public bool m_secondaryAttack;
    /// <summary>Stand-in only: the attacks this player has started.</summary>
    public int m_attacksStarted;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetControls(bool attack, bool secondaryAttack)
    {
        m_attack = attack;
        m_secondaryAttack = secondaryAttack;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TakeInput() => !TextInput.IsVisible() && !Menu.IsVisible() && !InventoryGui.IsVisible();

    /// <summary>Starts the attack its controls ask for, while the player takes input.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (this != m_localPlayer) return;
        if ((m_attack || m_secondaryAttack) && TakeInput()) m_attacksStarted++;
    }

    /// <summary>Uses what the player looks at: the Interactable on the object or its parents.</summary>
    public bool Interact(GameObject go, bool hold, bool alt)
    {
        Interactable interactable = go.GetComponentInParent<Interactable>();
        return interactable != null && interactable.Interact(this, hold, alt);
    }
}
