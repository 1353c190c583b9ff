/*
 * Reads and writes key-value entries in the account's custom state dictionary, reached through the
 * UiManager's game instance. A missing key is added with the caller's default on read. Every write
 * saves the account info and can also sync at once.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Game.UI
{
	public class UiCustomState
	{
		private readonly UiManager UiManager;

		public UiCustomState( UiManager uiManager )
		{
			if( uiManager == null )
				throw new ArgumentNullException( "uiManager" );
			UiManager = uiManager;
		}

		private Dictionary<string, object> customState;

		private Dictionary<string, object> CustomState
		{
			get
			{
				// The cache is re-pointed whenever the account holds a different dictionary
				// instance; if no account state exists, the earlier cache is returned, which is
				// null before the first success.
				if( UiManager.StrategyGameInstance != null && UiManager.StrategyGameInstance.AccountInfo != null && UiManager.StrategyGameInstance.AccountInfo.CustomState != null && customState != UiManager.StrategyGameInstance.AccountInfo.CustomState )
				{
					customState = UiManager.StrategyGameInstance.AccountInfo.CustomState;
				}
				return customState;
			}
		}

		public void TryUpdateName()
		{
		}

		public string GetString( string key, string defaultValue = "DefaultValue" )
		{
			if( !CustomState.ContainsKey( key ) )
			{
				// The default is added to the dictionary but not saved here; it is saved only by a
				// later SetCustomState.
				CustomState.Add( key, defaultValue );
			}
			return CustomState[ key ].ToString();
		}

		public int GetInt( string key, int defaultValue = -1 )
		{
			if( !CustomState.ContainsKey( key ) )
			{
				CustomState.Add( key, defaultValue );
			}
			// Stored values are objects, so they go through ToString and are parsed; for example a
			// stored "abc" returns the default -1 and stays stored.
			return ( int.TryParse( CustomState[ key ].ToString(), out int result ) ) ? result : defaultValue;
		}
		public float GetFloat( string key, float defaultValue = -1.0f )
		{
			if( !CustomState.ContainsKey( key ) )
			{
				CustomState.Add( key, defaultValue );
			}
			return ( float.TryParse( CustomState[ key ].ToString(), out float result ) ) ? result : defaultValue;
		}

		public void SetCustomState( string key, object value, bool instantSync = true )
		{
			if( !CustomState.ContainsKey( key ) )
			{
				CustomState.Add( key, value );
			}
			else
			{
				CustomState[ key ] = value;
			}
			// Save always runs; Sync only runs when instantSync is true.
			UiManager.StrategyGameInstance.AccountInfo.Save();
			if( instantSync )
			{
				UiManager.StrategyGameInstance.Sync();
			}
		}

		public bool ContainsKey( string key )
		{
			return CustomState.ContainsKey( key );
		}
	}
}
