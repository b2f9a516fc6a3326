/// <summary>
/// Holds the string names of the game's input actions as static readonly fields, so callers share
/// one spelling instead of scattered literals. Because they are readonly fields rather than const,
/// callers read each value at runtime instead of having it baked into their own compiled code.
/// Several strings contain spaces and differ from their field names, such as AcceptSecondary
/// holding "Accept Secondary", so renaming a field leaves the string untouched. The set covers menu
/// and confirm actions, nine numbered item slots, and the horizontal and vertical axes for moving
/// and looking.
/// </summary>
public static class InputActionNames
{
    public static readonly string MainMenu = "MainMenu";
    public static readonly string Accept = "Accept";
    public static readonly string AcceptSecondary = "Accept Secondary";
    public static readonly string Abort = "Abort";
    public static readonly string Fire = "Fire";
    public static readonly string Inventory = "Inventory";
    public static readonly string Phone = "Phone";
    public static readonly string PreviousItem = "Previous Item";
    public static readonly string NextItem = "Next Item";
    public static readonly string ItemOne = "Item One";
    public static readonly string ItemTwo = "Item Two";
    public static readonly string ItemThree = "Item Three";
    public static readonly string ItemFour = "Item Four";
    public static readonly string ItemFive = "Item Five";
    public static readonly string ItemSix = "Item Six";
    public static readonly string ItemSeven = "Item Seven";
    public static readonly string ItemEight = "Item Eight";
    public static readonly string ItemNine = "Item Nine";
    public static readonly string Zoom = "Zoom";
    public static readonly string JoystickZoom = "Joystick Zoom";
    public static readonly string DropItem = "Drop Item";
    public static readonly string Jump = "Jump";
    public static readonly string SecondaryInteraction = "Secondary Interaction";
    public static readonly string Interaction = "Interaction";
    public static readonly string Walk = "Walk";
    public static readonly string Sprint = "Sprint";
    public static readonly string MoveHorizontal = "Move Horizontal";
    public static readonly string MoveVertical = "Move Vertical";
    public static readonly string LookHorizontal = "Look Horizontal";
    public static readonly string LookVertical = "Look Vertical";
}
