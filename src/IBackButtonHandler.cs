/// <summary>
/// Something that answers the back button (Escape) while it is the latest registered.
/// </summary>
public interface IBackButtonHandler
{
	void DoBackAction();
}
