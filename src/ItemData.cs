/*
 * Serializable description of one droppable item, including an inspector-clamped drop rate.
 */
using UnityEngine;

[System.Serializable]
public class ItemData
{
    public int dropItemMstId;
    public ItemType type;
    public int id;
    public string unitImg;
    [Range(0f, 1f)] public float dropRate;
}
