/*
 * Unpurchased room state: tags the purchase button for the tutorial and shows a lock icon while
 * the current multi-buy amount cannot be bought.
 */
using UnityEngine;

using Clicker.Core;

[System.Serializable]
public class RoomUIUnpurchasedState : RoomUIState 
{
	public GameObject m_lockIcon;

	public override void Initialise( CurrencyGenerator generator )
	{
		base.Initialise( generator );

		m_purchaseButton.gameObject.RequireComponent<TutorialVisualTarget>().SetTargetId("room_" + generator.Index + "_purchase");
	}

	protected override void Update()
	{
		base.Update();

		m_lockIcon.SetActive( !m_generator.CanPurchase( EnvironmentManager.Context.MultiBuyValue ) );
	}
}
