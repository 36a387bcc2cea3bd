/*
 * Holds one token of a worksheet calculation with an optional number and a cell column and row.
 * Each constructor sets only the parts that token needs, so the others stay at 0.
 */
namespace PowerStudio.Worksheet
{
    public class ClsCalcDatum
    {
        public CalcEnum Token;
        public double Number = 0;
        public int Col;
        public int Row;

        public ClsCalcDatum(CalcEnum token)
        {
            Token = token;
        }

        public ClsCalcDatum(CalcEnum token, double number, int col, int row)
        {
            Token = token;
            Number = number;
            Col = col;
            Row = row;
        }

        public ClsCalcDatum(CalcEnum token, int col, int row)
        {
            Token = token;
            Col = col;
            Row = row;
        }

        public ClsCalcDatum(CalcEnum token, double number)
        {
            Token = token;
            Number = number;
        }


    }

}
