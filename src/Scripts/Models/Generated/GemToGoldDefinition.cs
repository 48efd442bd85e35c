/*
 * Holds one serialized gem-to-gold conversion row. It exposes an ID, a gem cost and a gold output
 * in minutes as read-only properties over private fields.
 */
using System;
using UnityEngine;

[Serializable]
public class GemToGoldDefinition : DatabaseDefinition
{
	public override string ID { get { return m_gemToGoldConversionId; } }

	public int PremiumCost{ get { return m_conversionGemCost; } }

	public float GoldOutputMinutes{ get { return m_conversionGoldOutputMinutes; } }

	/// <summary>
	/// Keys reads the minutes field cast to int, which truncates toward zero: 2.9 gives 2 and -1.5
	/// gives -1.
	/// </summary>
	public int Keys{ get { return (int) m_conversionGoldOutputMinutes; } }

	[SerializeField]
	private string m_gemToGoldConversionId = null;
	[SerializeField]
	private int m_conversionGemCost = 0;
	[SerializeField]
	private float m_conversionGoldOutputMinutes = 0;
}
