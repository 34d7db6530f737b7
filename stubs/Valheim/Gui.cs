// Stand-in for the game's HUD and menus: Hud, the pause Menu (opened by the Menu key unless a
// text input holds the keyboard), TextInput, InventoryGui, and GameCamera's mouse capture.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public bool m_userHidden;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() => instance = this;

    private void OnDestroy() { if (instance == this) instance = null; }

    public bool IsUserHidden() => m_userHidden;
}

public class Menu : MonoBehaviour
{
    public static Menu instance;
    private bool m_visible;

    private void Awake() => instance = this;
    private void OnDestroy() { if (instance == this) instance = null; }

    private void Update()
    {
        if (ZInput.GetButtonDown("Menu") && !TextInput.IsVisible() && !StoreGui.IsVisible()) m_visible = !m_visible;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;
}

public class TextInput : MonoBehaviour
{
    public static TextInput instance;
    public bool m_visible;

    private void Awake() => instance = this;
    private void OnDestroy() { if (instance == this) instance = null; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsVisible() => instance != null && instance.m_visible;
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public GameObject m_inventoryRoot;

    private void Awake() => instance = this;
    private void OnDestroy() { if (instance == this) instance = null; }

    public static bool IsVisible() => instance != null && instance.m_inventoryRoot != null && instance.m_inventoryRoot.activeSelf;
}

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;
    public bool m_mouseCapture = true;

    private void Awake()
    {
        instance = this;
        UpdateMouseCapture();
    }

    private void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>A captured mouse is locked and hidden; a free one is shown.</summary>
    public void UpdateMouseCapture()
    {
        Cursor.lockState = m_mouseCapture ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !m_mouseCapture;
    }
}
