/*
 * Each frame tells the animator whether the player last used a joystick or anything else, by
 * setting two opposite bool parameters.
 */
using Rewired;
using UnityEngine;

public class PopUpAnimation : MonoBehaviour
{
    [SerializeField] private Animator _animator;

    private void Update()
    {
        PlayMapAnimation();
    }

    private void PlayMapAnimation()
    {
        var lastActiveController = ReInput.controllers.GetLastActiveController();

        // When there is no last active controller, the keyboard state is used.
        if (lastActiveController?.type == ControllerType.Joystick)
        {
            _animator.SetBool("Keyboard", false);
            _animator.SetBool("Joystick", true);
        }
        else
        {
            _animator.SetBool("Joystick", false);
            _animator.SetBool("Keyboard", true);
        }
    }
}
