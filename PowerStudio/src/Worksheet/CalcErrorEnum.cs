/*
 * Calculation error codes, from unbalanced parentheses and unrecognised input to calculation and
 * division errors.
 */
namespace PowerStudio.Worksheet {
	public enum CalcErrorEnum {
		NONE, EXTRAOPEN, EXTRACLOSE, UNRECOGNISEDCHAR, UNRECOGNISEDNUMBER, UNRECOGNISEDLOCATION, CALCERROR, DIVERROR, UNKOWN
	}

}
