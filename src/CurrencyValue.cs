/// <summary>
/// The saved balance of one currency.
/// </summary>
public class CurrencyValue
{
	public int balance;

	public CurrencyValue(int balance)
	{
		this.balance = balance;
	}
}
