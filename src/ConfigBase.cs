/*
 * Generic table shape: a static config instance whose datas list holds the rows of type T.
 */
using System.Collections.Generic;
using UnityEngine;


public class ConfigBase<T> where T :class,new()
{
    protected static string configName;
#pragma warning disable 0169

    public static T config {
        get;
        set;
    }


    public List<T> datas {
        get;
        set;
    }
}
