using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

/// <summary>
/// Compiles the condition and formula strings of the static data into delegates, once per string.
/// The delegate's parameter is unnamed, so bare member names such as "og_time_used>=30" or
/// "group_n_killed[1]>=3" are read from the argument.
/// </summary>
public static class ExpressionCacheManager
{
	private static Dictionary<string, Delegate> cache = new Dictionary<string, Delegate>();

	public static TDelegate Compile<TDelegate>(string code) where TDelegate : Delegate
	{
		string key = typeof(TDelegate).FullName + ":" + code;
		Delegate compiled;
		if (!cache.TryGetValue(key, out compiled))
		{
			// Func<T..., TResult>: the last type argument is the result, the others the parameters.
			Type[] types = typeof(TDelegate).GetGenericArguments();
			ParameterExpression[] parameters = types.Take(types.Length - 1).Select(t => Expression.Parameter(t, "")).ToArray();
			LambdaExpression lambda = DynamicExpressionParser.ParseLambda(parameters, types.Last(), code);
			compiled = Expression.Lambda<TDelegate>(lambda.Body, lambda.Parameters).Compile();
			cache[key] = compiled;
		}
		return (TDelegate)compiled;
	}
}
