/*
 * Holds a name with two delegates, one reporting whether an ad is ready and one showing it.
 */
using System;

using UnityEngine;

public class AdsTemplate 
{
    public string name;
    public Func<bool> isReadyFunc;
    public Action showAction;

    public AdsTemplate(string name, Func<bool> isReadyFunc, Action showAction )
    {
        this.name = name;
        this.isReadyFunc = isReadyFunc;
        this.showAction = showAction;
    }
}
