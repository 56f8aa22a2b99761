/*
 * Holds callbacks by string key in a singleton; a pushed callback is removed from the store when
 * it is popped.
 */
using System;
using System.Collections.Generic;

// Action を保存しておいて使いたいタイミングで使う。
public class ActionStoreSystem : Singleton<ActionStoreSystem>
{
	Dictionary<string, Action> actionDictionary = new Dictionary<string, Action> ();

	public Action PopAction ( string keyString )
	{
		try
		{
			// A missing or null key throws and ends as a null return; a stored null is returned
			// but its key is kept.
			Action action = actionDictionary [ keyString ];
			if ( null != action )
			{
				actionDictionary.Remove ( keyString );
			}

			return action;
		}
		catch
		{
		}

		return null;
	}
	
	public void PushAction ( string keyString, Action action )
	{
		try
		{
			actionDictionary [ keyString ] = action;
		}
		catch
		{
		}
	}
}
