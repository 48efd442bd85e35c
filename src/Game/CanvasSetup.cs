/*
 * On Awake, switches the attached canvas to screen-space-camera rendering on the shared UI camera
 * and copies the main canvas's sorting layer.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasSetup : MonoBehaviour
{
    private Canvas m_canvas;

    void Awake()
    {
        m_canvas = GetComponent<Canvas>();
        if (m_canvas != null)
        {
            m_canvas.renderMode = RenderMode.ScreenSpaceCamera;
            Cameras cameras = SingletonInstance<Cameras>.Instance;
            // Without a UI camera, the render mode still changes but no camera or sorting layer is
            // assigned.
            if (cameras != null && cameras.UICamera != null)
            {
                m_canvas.worldCamera = cameras.UICamera;
                if (cameras.MainCanvas != null)
                {
                    m_canvas.sortingLayerName = cameras.MainCanvas.sortingLayerName;
                }
            }
        }
    }
}
