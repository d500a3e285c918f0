/*
 * Lazily created singleton that holds one localized font. The font stays null until someone sets
 * it.
 */
using UnityEngine;

public class LocalizeFontContainer
{
	private static LocalizeFontContainer singletonInstance;
	public UIFont fontLocalized{ // for backward localization which doesn't use the language table
		get;
		set;
	}

	private LocalizeFontContainer()
	{
		fontLocalized = null;
	}

	public static LocalizeFontContainer Instance
	{
		get 
		{
			// The instance is built on first access, and the same object is returned afterwards.
			if( singletonInstance == null )
			{
				singletonInstance = new LocalizeFontContainer();
				if( singletonInstance == null )
				{
					Debug.LogError( "INITIALIZE FAILED" );
				}            
			}
			
			return singletonInstance;
		}
	}
	
}
