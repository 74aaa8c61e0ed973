/*
 * On click, sends message by name to target (or to this object if target is unset) with the
 * clicked object as argument, then plays the click sound; an empty message sends nothing.
 */
using UnityEngine;

public class ButtonOnClick : UIButtonSound
{
    public GameObject target;

    public string message;

    void OnClick()
    {
        Send();
        SoundManager.Instance.PlaySoundByType(GameSoundType.ClickButton);
    }

    void Send()
    {
        if (string.IsNullOrEmpty(message)) return;

        if (target == null) target = gameObject;

        target.SendMessage(message, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
