/*
 * Lists the ScriptableObject assets that are meant to be loaded remotely, and exposes them through
 * AssetsToLoadRemotely.
 */
using UnityEngine;

public class RemoteDataConfig : ScriptableObject
{
	public RemoteDataConfig()
	{
	}

	public ScriptableObject[] AssetsToLoadRemotely
	{
		get
		{
			return this.m_assetsToLoadRemotely;
		}
	}

	[SerializeField]
	private ScriptableObject[] m_assetsToLoadRemotely;

	[SerializeField]
	private ScriptableObject[] m_assetsToExclude;
}
