using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A script for a more accurate scaling of the screen. The unity built in Canvas Scaler causes issues with
/// HDResolution screens such as the iPhone 6.
/// </summary>
public class CanvasScaleController : MonoBehaviour
{
    /// <summary>
    /// Canvas scaler component
    /// </summary>
    UnityEngine.UI.CanvasScaler m_scaler;

    /// <summary>
    /// The midway point
    /// </summary>
    float m_midway = (9.0f / 16.0f);

    /// <summary>
    /// Determines which axis to scale by based on the screens aspect.
    /// </summary>
    void Start()
    {
        m_scaler = GetComponent<CanvasScaler>();

        if (m_scaler == null)
        {
            // Without a scaler, the error is logged and the canvas keeps its existing match
            // setting.
            DKCLog.Error("{0} has no CanvasScaler component!", this.name);
            return;
        }

        // Determines the screen aspect, and scales by height if the aspect is 
        // greater than the midway ratio.
        var aspect = (float) Screen.width / (float) Screen.height;
        // m_midway is 9/16 = 0.5625. For example, 1080x1920 is exactly 0.5625 and matches width
        // (0), while 1536x2048 is 0.75 and matches height (1). This runs only in Start.
        if ( aspect > m_midway)
        {
                m_scaler.matchWidthOrHeight = 1;
        }
        else
        {
            m_scaler.matchWidthOrHeight = 0;
        }
    }
}
