/*
 * Token kinds for worksheet calculations: parentheses, unary minus, four operators, numbers and
 * locations.
 */
namespace PowerStudio.Worksheet
{
	public enum CalcEnum
	{
		NONE, OPEN, CLOSE, UNARYMINUS, PLUS, MINUS, MULTIPLY, DIVIDE, NUMBER, LOCATION
	}
}
