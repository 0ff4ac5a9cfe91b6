/// <summary>
/// One saved value, kept as its JSON text.
/// </summary>
public class SaveValue
{
	public string value;

	public SaveValue(string value)
	{
		this.value = value;
	}
}
