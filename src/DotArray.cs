/*
 * Stores five fixed layouts of 60 ints each (5 rows of 12) and picks one by DotArrayType.
 * SKDotString turns an int array into a comma-separated list of dot names through a lookup table.
 * The table's keys mix the plain values 0 to 5 with the integers of BlockType members.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;

public class DotArray
{
	/// <summary>
	/// Returns the stored array itself, not a copy, so a caller that writes into it changes what
	/// later calls get. dotArray0, and any value with no case, falls to DotArray0.
	/// </summary>
	public static int[] ToArray(DotArrayType arg)
	{
		switch (arg) 
		{
		case DotArrayType.dotArray2:
			return DotArray2;
		case DotArrayType.dotArray3:
			return DotArray3;
		case DotArrayType.dotArray4:
			return DotArray4;
		case DotArrayType.dotArray5:
			return DotArray5;
		default:
			return DotArray0;
		}
	}

	public static string SKDotString(int[] arg)
	{
		// Keys must stay distinct or the initializer throws. The BlockType keys are 13, 7, 8, 9,
		// 18 and 19, clear of 0 to 5.
		Dictionary<int, string> colormap = new Dictionary<int, string>()
		{
			{0, "ygreenDot"},
			{1, "bblueDot"},
			{2, "ddarkDot"},
			{3, "bbrownDot"},
			{4, "yyellowDot"},
			{(int)BlockType.random, "cookieRedDot"},
			{(int)BlockType.cookie1, "cookieRedDot"},
			{(int)BlockType.cookie2, "cookieBlackDot"},
			{(int)BlockType.cookie3, "cookieBlueDot"},
			{(int)BlockType.cookie4, "cookieOrangeDot"},
			{(int)BlockType.cookie5, "cookieGreenDot"},
			{5, "dotDefaultModel"}
		};

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < arg.Length; ++i) 
		{
			// An entry with no key, such as 6, throws KeyNotFoundException. For {0, 5} the result
			// is "ygreenDot,dotDefaultModel," with a trailing comma.
			sb.Append (colormap [arg [i]]);
			sb.Append (",");
		}
		return sb.ToString();
	}

	private static int[] DotArray0 = {
		0, 4, 0, 0, 0, 2, 1, 0, 0, 1, 4, 1,
		2, 0, 0, 0, 1, 0, 1, 0, 1, 0, 0, 1,
		0, 2, 0, 1, 0, 0, 0, 1, 1, 2, 0, 0, 
		0, 0, 0, 1, 1, 0, 1, 0, 1, 0, 0, 0, 
		4, 0, 0, 4, 0, 1, 0, 1, 0, 2, 0, 0, 
	};

	private static int[] DotArray2 = {
		0, 4, 0, 0, 0, 2, 1, 0, 0, 1, 4, 1,
		2, 0, 0, 0, 1, 0, 1, 0, 1, 0, 0, 1,
		0, 2, 0, 1, 1, 1, 0, 1, 1, 2, 0, 0, 
		0, 0, 0, 1, 1, 1, 1, 0, 1, 0, 0, 0, 
		4, 0, 0, 4, 0, 1, 0, 1, 0, 2, 0, 0, 
	};

	private static int[] DotArray3 = {
		0, 4, 0, 4, 0, 2, 5, 0, 3, 1, 0, 4,
		2, 0, 3, 0, 1, 0, 1, 4, 1, 0, 3, 1,
		0, 2, 0, 1, 1, 1, 0, 1, 1, 2, 0, 2, 
		3, 0, 0, 1, 1, 1, 1, 0, 1, 0, 0, 2, 
		4, 0, 0, 3, 0, 1, 3, 1, 0, 2, 0, 4, 
	};

	private static int[] DotArray4 = {
		0, 0, 0, 0, 0, 0, 1, 0, 0, 3, 0, 3,
		4, 0, 0, 0, 3, 0, 3, 3, 3, 0, 0, 3,
		0, 0, 1, 3, 0, 3, 3, 0, 3, 3, 2, 0, 
		0, 0, 1, 1, 0, 3, 3, 3, 3, 2, 2, 0, 
		0, 3, 1, 1, 3, 1, 3, 1, 1, 1, 1, 0, 
	};

	private static int[] DotArray5 = {
		1, 2, 2, 4, 2, 2, 1, 2, 2, 3, 4, 3,
		4, 4, 2, 3, 3, 1, 3, 3, 3, 1, 2, 3,
		2, 2, 1, 3, 1, 1, 2, 2, 1, 3, 2, 3, 
		1, 4, 1, 3, 1, 3, 1, 1, 1, 1, 3, 3, 
		1, 4, 1, 3, 3, 2, 2, 2, 1, 3, 2, 4, 
	};


}



public enum DotArrayType
{
	/// <summary>
	/// Ordinals do not follow the names: dotArray2 is 1 and dotArray5 is 4.
	/// </summary>
	dotArray0,
	dotArray2,
	dotArray3,
	dotArray4,
	dotArray5,
}
