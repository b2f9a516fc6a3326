/*
 * Serializable save record listing attached items as strings, starting empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DropItemTargetSaveData : ItemSaveData
{
    public List<string> AttachedItems = new List<string>(); 
}
