/// <summary>
/// Subtracts 5225 from each character's code and returns the interned string built from the shifted
/// characters.
/// </summary>
internal static class StringDecoder
{
	internal static string Decode(string encoded)
	{
		var chars = encoded.ToCharArray();

		for(var index = chars.Length - 1; index >= 0; index--)
			chars[index] = (char) (chars[index] - 5225);

		return string.Intern(new string(chars));
	}
}
