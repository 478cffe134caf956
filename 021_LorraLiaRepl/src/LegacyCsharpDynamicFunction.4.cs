/*
 * Returns the sole argument name of a one-parameter legacy dynamic function; the result type adds
 * no parameter.
 */
using System;

namespace LorraLia.Repl
{
	[Obsolete("Legacy scripting system, replaced with CsharpScriptAction")]
	public sealed class LegacyCsharpDynamicFunction<T, TResult> : LegacyCsharpDynamicMethod<Func<T, TResult>>
	{
		public string ParameterName
		{
			get
			{
				// Any count other than one throws before Arguments[0] is read.
				if (Arguments.Count != 1)
				{
					throw new InvalidOperationException("CsharpDynamicFunction must declare exactly ONE single cs variable for each argument");
				}

				return Arguments[0];
			}
		}
	}
}
