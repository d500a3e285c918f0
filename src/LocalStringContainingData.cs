/*
 * Base for data whose strings are translated at most once. translate calls the overridable
 * translateAllString only on its first call.
 */
using UnityEngine;

public class LocalStringContainingData 
{
	bool	translated = false;

	public void translate()
	{
		if (!translated)
		{
			translateAllString();
			translated = true;
		}
	}

	protected virtual void translateAllString()
	{

	}
}
