using System;
using UnityEngine;

namespace BELMETO.VirtualControllers
{
    /// <summary>
    /// The player's input as the game reads it: look and move values, and the events of the book,
    /// the robot's command menu and the design modes.
    /// </summary>
    public interface IVirtualController
    {
        /// <summary>
        /// Look input this frame (x right, y up); controls follow it while they are operated.
        /// </summary>
        Vector2 Mouse { get; }
        /// <summary>
        /// Move input this frame (x right, y forward).
        /// </summary>
        Vector2 Movement { get; }
        bool IsSprinting { get; }
        /// <summary>
        /// True while the interaction input is held; operating a control lasts that long.
        /// </summary>
        bool IsInteractionHeld { get; }
        Vector2 DesignMouse { get; }
        /// <summary>
        /// Move input in design modes: x turns the design object, z moves the camera.
        /// </summary>
        Vector3 DesignMovement { get; }

        /// <summary>
        /// An interaction input went down, or its Cancel entry when it went up.
        /// </summary>
        event Action<InteractionType> OnInteractionPerformed;
        event Action OnOpenBookPerformed;
        event Action OnCloseBookPerformed;
        event Action OnOpenAIMenuPerformed;
        event Action OnCloseAIMenuPerformed;
        /// <summary>
        /// The player cancels what holds it (a window, a menu).
        /// </summary>
        event Action OnCancelPerformed;
        event Action DesignCancel;
        event Action DesignOnFirstInteractionPerformed;
        event Action DesignOnSecondInteractionPerformed;
        event Action DesignOnSecondInteractionCanceled;
        event Action DesignClone;
        event Action DesignSnap;
        /// <summary>
        /// A quick-access slot chosen directly, by its index from 0.
        /// </summary>
        event Action<int> OnSelectSlotPerformed;
        /// <summary>
        /// The next (+1) or previous (-1) quick-access slot.
        /// </summary>
        event Action<int> OnChangeSlotPerformed;
    }
}
