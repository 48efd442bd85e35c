/*
 * Rocks this object about Z by up to 26 degrees, once every five seconds or so.
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
    private float m_time;

    public void Update ()
    {
        m_time += Time.deltaTime;
        float zRoatation = Mathf.Sin(m_time * 1.2f) * 26f;
        transform.rotation = Quaternion.Euler(0, 0, zRoatation);       
	}
}
