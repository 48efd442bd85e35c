// Stand-in for the BetterOutline text outline effect: keeps its colour, draws nothing.
using UnityEngine;

public class BetterOutline : MonoBehaviour
{
    public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
}
