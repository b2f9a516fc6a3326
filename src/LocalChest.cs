/*
 * Declares a subclass of AChest that adds only an empty public constructor.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

public class LocalChest : AChest
{
    public LocalChest() {}
}
