/*
 * Serializable holder for a single item code, set through the constructor.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DroidCarringData
{
    public string ItemCode;


    public DroidCarringData(string ItemCode)
    {
        this.ItemCode = ItemCode;
    }
}
