using System;
using Rewired;
using UnityEngine;

namespace BELMETO.VirtualControllers
{
    /// <summary>
    /// The player's virtual controller over a Rewired player: values are read from the actions
    /// named in InputActionNames, and events fire on the frame their input goes down (or up).
    /// Which book and menu events fire depends on the player's state: the book and the robot's
    /// menu open only while the player walks freely, and close from the state they put it in.
    /// </summary>
    public class RewiredVirtualController : MonoBehaviour, IVirtualController, IServiceLocatorComponent, IUpdateable
    {
        /// <summary>
        /// Each interaction's Cancel entry lies this far after it (InteractionType).
        /// </summary>
        private const int CancelOffset = 4;

        [SerializeField] private int _playerId;

        [ServiceLocatorComponent(isLocal: true)] private PlayerStateMachine _stateMachine;
        [ServiceLocatorComponent(isLocal: true)] private PlayerInputBlocker _inputBlocker;

        public ServiceLocator MyServiceLocator { get; set; }
        public bool Enabled => enabled;

        private Player Player => ReInput.players.GetPlayer(_playerId);

        public Vector2 Mouse => new Vector2(Player.GetAxis(InputActionNames.LookHorizontal), Player.GetAxis(InputActionNames.LookVertical));
        public Vector2 Movement => new Vector2(Player.GetAxis(InputActionNames.MoveHorizontal), Player.GetAxis(InputActionNames.MoveVertical));
        public bool IsSprinting => Player.GetButton(InputActionNames.Sprint);
        public bool IsInteractionHeld => Player.GetButton(InputActionNames.Interaction);
        public Vector2 DesignMouse => Mouse;
        public Vector3 DesignMovement => new Vector3(Movement.x, 0f, Movement.y);

        public event Action<InteractionType> OnInteractionPerformed;
        public event Action OnOpenBookPerformed;
        public event Action OnCloseBookPerformed;
        public event Action OnOpenAIMenuPerformed;
        public event Action OnCloseAIMenuPerformed;
        public event Action OnCancelPerformed;
        public event Action DesignCancel;
        public event Action DesignOnFirstInteractionPerformed;
        public event Action DesignOnSecondInteractionPerformed;
        public event Action DesignOnSecondInteractionCanceled;
        public event Action DesignClone;
        public event Action DesignSnap;
        public event Action<int> OnSelectSlotPerformed;
        public event Action<int> OnChangeSlotPerformed;

        /// <summary>
        /// The input of each interaction; its Cancel entry fires when that input goes up.
        /// </summary>
        private static readonly (InteractionType interaction, string action)[] InteractionActions =
        {
            (InteractionType.PrimaryInteraction, InputActionNames.Interaction),
            (InteractionType.SecondaryInteraction, InputActionNames.SecondaryInteraction),
            (InteractionType.AdditiveInteraction, InputActionNames.DropItem),
            (InteractionType.MoreInfo, InputActionNames.Fire)
        };

        private static readonly string[] SlotActions =
        {
            InputActionNames.ItemOne, InputActionNames.ItemTwo, InputActionNames.ItemThree,
            InputActionNames.ItemFour, InputActionNames.ItemFive, InputActionNames.ItemSix,
            InputActionNames.ItemSeven, InputActionNames.ItemEight, InputActionNames.ItemNine
        };

        /// <summary>
        /// The player's state is read once before any event fires, so an event that opens the
        /// book or a menu cannot also close it in the same frame.
        /// </summary>
        public void CustomUpdate()
        {
            Player player = Player;
            bool isBlocked = _inputBlocker != null && ((IBlocker)_inputBlocker).IsBlocked;
            bool isWalking = _stateMachine == null || _stateMachine.CurrentState is PlayerMoveState;
            bool isInBook = _stateMachine != null && _stateMachine.CurrentState is PlayerInputBookState;
            bool isInDesign = _stateMachine != null && _stateMachine.CurrentState is PlayerInputDesignState;

            foreach ((InteractionType interaction, string action) in InteractionActions)
            {
                if (player.GetButtonDown(action))
                    OnInteractionPerformed?.Invoke(interaction);
                if (player.GetButtonUp(action))
                    OnInteractionPerformed?.Invoke(interaction + CancelOffset);
            }

            if (isWalking && !isBlocked)
            {
                if (player.GetButtonDown(InputActionNames.Inventory))
                    OnOpenBookPerformed?.Invoke();
                if (player.GetButtonDown(InputActionNames.Phone))
                    OnOpenAIMenuPerformed?.Invoke();
                for (int i = 0; i < SlotActions.Length; i++)
                {
                    if (player.GetButtonDown(SlotActions[i]))
                        OnSelectSlotPerformed?.Invoke(i);
                }
                if (player.GetButtonDown(InputActionNames.NextItem))
                    OnChangeSlotPerformed?.Invoke(1);
                if (player.GetButtonDown(InputActionNames.PreviousItem))
                    OnChangeSlotPerformed?.Invoke(-1);
            }

            if (isInBook && (player.GetButtonDown(InputActionNames.Inventory) || player.GetButtonDown(InputActionNames.Abort)))
                OnCloseBookPerformed?.Invoke();

            // The robot's menu, like other windows, holds the player while it is open. Design
            // editors cancel through DesignCancel and their own exit.
            if (isBlocked && !isInBook && !isInDesign)
            {
                if (player.GetButtonDown(InputActionNames.Phone) || player.GetButtonDown(InputActionNames.Abort))
                    OnCloseAIMenuPerformed?.Invoke();
                if (player.GetButtonDown(InputActionNames.Abort))
                    OnCancelPerformed?.Invoke();
            }

            // Only design modes subscribe to these, and only while they run.
            if (player.GetButtonDown(InputActionNames.Interaction))
                DesignOnFirstInteractionPerformed?.Invoke();
            if (player.GetButtonDown(InputActionNames.SecondaryInteraction))
                DesignOnSecondInteractionPerformed?.Invoke();
            if (player.GetButtonUp(InputActionNames.SecondaryInteraction))
                DesignOnSecondInteractionCanceled?.Invoke();
            if (player.GetButtonDown(InputActionNames.Abort))
                DesignCancel?.Invoke();
            if (player.GetButtonDown(InputActionNames.AcceptSecondary))
                DesignClone?.Invoke();
            if (player.GetButtonDown(InputActionNames.Sprint))
                DesignSnap?.Invoke();
        }
    }
}
