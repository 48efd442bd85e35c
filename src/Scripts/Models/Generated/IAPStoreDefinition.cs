/*
 * Describes one purchasable store item: its purchasing ID and name, linked chest, reward and
 * subscription IDs, and a USD cost value, all read-only over serialized fields.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPStoreDefinition : DatabaseDefinition
{
	/// <summary>
	/// ID and Identifier both return the purchasing ID, so lookups by either see the same key.
	/// </summary>
	public override string ID { get { return m_purchasingId; } }

	public string Identifier { get { return m_purchasingId; } }

	public string PurchasingName { get { return m_purchasingName; } }

	public string ChestId { get { return m_chestId; } }

	public string RewardId { get {return m_rewardId; } }

	public string SubscriptionId { get {return m_subscriptionId; } }

	public double CostValueUSD { get {return m_costValueUsd; } }

	[SerializeField]
	private string m_purchasingId = null;
	[SerializeField]
	private string m_purchasingName = null;
	[SerializeField]
	private string m_chestId = null;
	[SerializeField]
	private string m_rewardId = null;
	[SerializeField]
	private string m_subscriptionId = null;
	[SerializeField]
	private double m_costValueUsd = 0.0D;
}
