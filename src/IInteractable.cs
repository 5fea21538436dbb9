/// <summary>
/// Anything the player uses by looking at it and clicking.
/// </summary>
public interface IInteractable
{
    void Interact();
}
