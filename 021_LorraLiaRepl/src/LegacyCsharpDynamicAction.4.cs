/*
 * Returns the sole argument name of a one-parameter legacy dynamic action.
 */
using System;

namespace LorraLia.Repl
{
	[Obsolete("Legacy scripting system, replaced with ReplScript")]
	public sealed class LegacyCsharpDynamicAction<T> : LegacyCsharpDynamicMethod<Action<T>>
	{
		public string ParameterName
		{
			get
			{
				// Zero or several arguments throw, so index 0 is read only when exactly one
				// exists.
				if (Arguments.Count != 1)
				{
					throw new InvalidOperationException("CsharpDynamicAction must declare exactly ONE single cs variable for each argument");
				}

				return Arguments[0];
			}
		}
	}
}
