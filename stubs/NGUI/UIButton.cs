// Stand-in for NGUI's UIButton and UIButtonSound (not the real library): button components that receive UICamera's OnPress/OnClick; the game reads no member of them.
using UnityEngine;

/// <summary>A pressable widget. The game only reaches its gameObject; touches come from UICamera.</summary>
public class UIButton : MonoBehaviour
{
}

/// <summary>Base of the game's ButtonOnClick, which declares its own OnClick; nothing of this base is called.</summary>
public class UIButtonSound : MonoBehaviour
{
}
