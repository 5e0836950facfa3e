/// <summary>
/// Number to text without allocating each time: the strings of small numbers are made once.
/// </summary>
public static class StringLookup
{
	private static readonly string[] numbers = new string[1000];
	private static readonly string[] twoDigits = new string[100];

	public static string ToStringLookup(this int value)
	{
		if (value < 0 || value >= numbers.Length)
			return value.ToString();
		return numbers[value] ?? (numbers[value] = value.ToString());
	}

	/// <summary>
	/// Two digits, e.g. 7 gives "07", as the race clock shows minutes, seconds and hundredths.
	/// </summary>
	public static string ToStringLookup00(this int value)
	{
		if (value < 0 || value >= twoDigits.Length)
			return value.ToString("00");
		return twoDigits[value] ?? (twoDigits[value] = value.ToString("00"));
	}
}
