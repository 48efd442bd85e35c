/*
 * Singleton holding the scene's environment, UI and extra notch camera plus the main canvas; each
 * getter logs a warning when its reference is unset. Start fits the environment and UI camera
 * viewports vertically to the screen's safe area. It also turns on the extra camera when any inset
 * exists.
 */
using UnityEngine;

public class Cameras : SingletonInstance<Cameras>
{
    [SerializeField]
    private Camera m_environmentCamera;
    [SerializeField]
    private Camera m_uiCamera;
    [SerializeField]
    private Camera m_iPhoneXCamera;
    [SerializeField]
    private Canvas m_mainCanvas;

    public Camera EnvironmentCamera
    {
        get
        {
            if (m_environmentCamera == null)
            {
                DKCLog.Warning("EnvironmentCamera not set up in Cameras");
            }
            return m_environmentCamera;
        }
    }

    public Camera UICamera
    {
        get
        {
            if (m_uiCamera == null)
            {
                DKCLog.Warning("UICamera not set up in Cameras");
            }
            return m_uiCamera;
        }
    }

    public Camera IPhoneXCamera
    {
        get
        {
            if (m_iPhoneXCamera == null)
            {
                DKCLog.Warning("IPhoneXCamera not set up in Cameras");
            }
            return m_iPhoneXCamera;
        }
    }

    public Canvas MainCanvas
    {
        get
        {
            if (m_mainCanvas == null)
            {
                DKCLog.Warning("MainCanvas not set up in Cameras. A FindGameObjectWithTag was used to find it :( Please fix.");

                // The tag lookup runs only while the field is null; a canvas found this way is
                // cached for later calls.
                GameObject go = GameObject.FindGameObjectWithTag("MainCanvas");
                if (go != null)
                {
                    m_mainCanvas = go.GetComponent<Canvas>();
                }
            }
            return m_mainCanvas;
        }
    }

    private void Start () {
		Rect safeArea = Screen.safeArea;
		// offsetY is the top inset as a screen fraction and sizeY the safe height fraction.
		// Example: with a height of 2000, yMin 100 and yMax 1900, offsetY is 0.05 and sizeY is 1 -
		// (0.05 + 0.05) = 0.9.
		float offsetY = 1.0f - (safeArea.yMax  / Screen.height);
		float sizeY = 1.0f - (safeArea.yMin / Screen.height + offsetY);
		// Without any inset, both cameras keep their viewports and the extra camera stays
		// inactive.
		if (offsetY > 0.0f || sizeY < 1.0f)
		{
			m_environmentCamera.rect = new Rect(0, offsetY, 1, sizeY);
			m_uiCamera.rect = new Rect(0, offsetY, 1, sizeY);
            m_iPhoneXCamera.gameObject.SetActive(true);
        }

    }
}
