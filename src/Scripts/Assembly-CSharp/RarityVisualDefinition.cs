/*
 * Holds the sprites and colours used to present one rarity, such as frames, background, a
 * duplicate icon, and the info popup and name text colours. RarityVisualCollection stores one per
 * rarity. Each sprite getter logs the same generic "Missing sprite" warning when unassigned and
 * still returns null, so callers must tolerate null. The colour getters return their fields with
 * no checks.
 */
using System;
using UnityEngine;

[Serializable]
public class RarityVisualDefinition
{
	public RarityVisualDefinition()
	{
	}

	public Sprite DefaultFrame
	{
		get
		{
			// The Unity null check also covers a destroyed Sprite. The warning text does not say
			// which rarity or which sprite is missing.
			if (this.m_frameSprite == null)
			{
				DKCLog.Warning("Missing sprite");
			}
			return this.m_frameSprite;
		}
	}

	/// <summary>
	/// Works the same way as DefaultFrame, logging a warning and returning the field even when it
	/// is null.
	/// </summary>
	public Sprite FrameWithoutSpaceForTitle
	{
		get
		{
			if (this.m_frameWithoutSpaceForTitle == null)
			{
				DKCLog.Warning("Missing sprite");
			}
			return this.m_frameWithoutSpaceForTitle;
		}
	}

	public Sprite Background
	{
		get
		{
			if (this.m_backgroundSprite == null)
			{
				DKCLog.Warning("Missing sprite");
			}
			return this.m_backgroundSprite;
		}
	}

	public Sprite DuplicateIcon
	{
		get
		{
			if (this.m_duplicateIcon == null)
			{
				DKCLog.Warning("Missing sprite");
			}
			return this.m_duplicateIcon;
		}
	}

	/// <summary>
	/// A Color field that was never set in data reads as Unity's default, with all components zero.
	/// That is transparent black, and no warning is logged.
	/// </summary>
	public Color InfoPopupBannerColor
	{
		get
		{
			return this.m_infoPopupBannerColor;
		}
	}

	public Color InfoPopupBackPanelColor
	{
		get
		{
			return this.m_infoPopupBackPanelColor;
		}
	}

	public Color InfoPopupStatBoxColor
	{
		get
		{
			return this.m_infoPopupStatBoxColor;
		}
	}

	public Color InfoPopupTextColor
	{
		get
		{
			return this.m_infoPopupTextColor;
		}
	}

	public Color CollectableFrameTextColor
	{
		get
		{
			return this.m_collectableFrameTextColor;
		}
	}

	public Color NameTextColor
	{
		get
		{
			return this.m_nameTextColor;
		}
	}

	public Color NameTextOutlineColor
	{
		get
		{
			return this.m_nameTextOutlineColor;
		}
	}

	[SerializeField]
	private Sprite m_frameSprite;

	[SerializeField]
	private Sprite m_frameWithoutSpaceForTitle;

	[SerializeField]
	private Sprite m_backgroundSprite;

	[SerializeField]
	private Sprite m_duplicateIcon;

	[SerializeField]
	private Color m_infoPopupBannerColor;

	[SerializeField]
	private Color m_infoPopupBackPanelColor;

	[SerializeField]
	private Color m_infoPopupStatBoxColor;

	[SerializeField]
	private Color m_infoPopupTextColor;

	[SerializeField]
	private Color m_collectableFrameTextColor;

	[SerializeField]
	private Color m_nameTextColor;

	[SerializeField]
	private Color m_nameTextOutlineColor;
}
