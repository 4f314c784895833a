/*
 * Component carrying the Item that an item prefab stands for.
 */
using UnityEngine;

public class ItemVariables : MonoBehaviour
{
    public Item item;
}
