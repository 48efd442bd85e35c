using System;
using UnityEngine;

/// <summary>
/// A defender's card in the monster collection: tapping it passes the defender on to OnCardSelected.
/// </summary>
public class MonsterCollectionCell : MonoBehaviour
{
    public Action<Defender> OnCardSelected;

    public Defender Defender { get; set; }

    public void _OnCardTapped()
    {
        if (OnCardSelected != null && Defender != null)
        {
            OnCardSelected(Defender);
        }
    }
}
