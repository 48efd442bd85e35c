using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Something in the scene that can be tapped; tells its listeners where the tap landed.
/// </summary>
public class Clickable : MonoBehaviour
{
    [Serializable]
    public class ClickEvent : UnityEvent<Vector3>
    {
    }

    [SerializeField]
    private ClickEvent m_onClick = new ClickEvent();

    public ClickEvent OnClick
    {
        get { return m_onClick; }
    }

    // Tap handler: a tap on this object, at its own position
    public void Click()
    {
        if (isActiveAndEnabled)
        {
            m_onClick.Invoke(transform.position);
        }
    }
}
