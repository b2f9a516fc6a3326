using BELMETO.VirtualControllers;

/// <summary>
/// Something the player steers with the input device while controlling it: entered once, fed the
/// input each frame, then exited.
/// </summary>
public interface IControllable
{
    void ControlObject(IVirtualController controller);
    void OnControllingEntered(IVirtualController controller);
    void OnControllingExited(IVirtualController controller);
}
