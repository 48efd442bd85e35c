using UnityEngine.UI;

/// <summary>
/// An invisible UI graphic: it catches the taps on the area it covers and draws nothing.
/// </summary>
public class HitArea : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
