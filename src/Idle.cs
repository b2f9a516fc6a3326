/*
 * Logs a startup message once, when the type is first used.
 */
using I2.Loc;
using UnityEngine;


public class Idle
{
    static Idle()
    {
        Debug.Log("Up and running");
    }
}
