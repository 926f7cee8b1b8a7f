using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// usage :
// CoroutineManager.WaitCoroutine( func() ); where func() is the function containing your coroutine code
public class CoroutineManager
{
	/// <summary>
	/// Runs a coroutine to completion on the calling thread, entering nested IEnumerators.
	/// </summary>
	public static void WaitCoroutine( IEnumerator func )
	{
		while( func.MoveNext() )
		{
			if( func.Current != null )
			{
				IEnumerator inner;
				try
				{
					inner = (IEnumerator)func.Current;
				}
				catch( InvalidCastException )
				{
					if( func.Current.GetType() == typeof( WaitForSeconds ) )
						Debug.LogWarning( "Skipped call to WaitForSeconds. Use WaitForSecondsRealtime instead." );
					// Any yielded value that is not an IEnumerator stops the whole outer loop, not
					// just the current step.
					break;
				}
				WaitCoroutine( inner );
			}
		}
	}
}
