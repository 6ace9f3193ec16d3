// Stand-in for NGUI's widgets (UIPanel, UILabel, UIButton, UISlider, UITexture) and its
// UIEventListener: only the members the game's scripts call. NGUI's input is the host's part: it
// delivers a click or a press by invoking a listener's onClick or onPress.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UIButton : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject a_go);
    public delegate void BoolDelegate(GameObject a_go, bool a_state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    public static UIEventListener Get(GameObject a_go)
    {
        UIEventListener listener = a_go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = a_go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
