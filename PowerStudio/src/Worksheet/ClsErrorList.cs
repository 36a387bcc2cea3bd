/*
 * Maps each calculation error code to the text shown to the user, with NONE mapped to "Ready" so
 * the no-error state also has a message. Nine codes are registered, and reading ErrorDict through
 * its indexer with an unregistered code throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace PowerStudio.Worksheet
{
    public class ClsErrorList
    {
        public Dictionary<CalcErrorEnum, string> ErrorDict = new Dictionary<CalcErrorEnum, string>();

        public ClsErrorList()
        {
            ErrorDict.Add(CalcErrorEnum.NONE, "Ready");
            ErrorDict.Add(CalcErrorEnum.EXTRAOPEN, "extra left hand bracket");
            ErrorDict.Add(CalcErrorEnum.EXTRACLOSE, "extra right hand bracket");  
            ErrorDict.Add(CalcErrorEnum.UNRECOGNISEDCHAR, "unrecognised character");
            ErrorDict.Add(CalcErrorEnum.UNRECOGNISEDNUMBER, "numeric error");
            ErrorDict.Add(CalcErrorEnum.UNRECOGNISEDLOCATION, "cell not recognised");
            ErrorDict.Add(CalcErrorEnum.CALCERROR, "calculation error");
            ErrorDict.Add(CalcErrorEnum.DIVERROR, "division by zero");
            ErrorDict.Add(CalcErrorEnum.UNKOWN, "error");
        }
    }
}
