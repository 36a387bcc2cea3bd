using System.Collections.Generic;

namespace PowerStudio.Worksheet
{
    /// <summary>
    /// Holds a formula either as text or as a list of calculation items. Each constructor fills one
    /// and leaves the other at its empty default.
    /// </summary>
    public class ClsFormulaDef
    {

        public string Formula = "";
        public List<ClsCalcDatum> EqList = new List<ClsCalcDatum>();

        /// <summary>
        /// 
        /// Create the definition from a formula string
        /// 
        /// </summary>
        /// <param name="formula"></param>
        public ClsFormulaDef(string formula)
        {
            Formula = formula;
        }

        /// <summary>
        /// 
        /// Create the definition from a list of calculation items
        /// 
        /// </summary>
        /// <param name="eqList"></param>
        public ClsFormulaDef(List<ClsCalcDatum> eqList)
        {
            // Keeps the caller's list reference, so later changes to that list show up here.
            EqList = eqList;
        }
    }
}
