/*
 * Kinds of balance weight. BaseBalanceAnalyser.Style always reports Nut.
 */
namespace PropshaftBalancing
{
    public enum WeightStyle
    {
        Nut = 0,
        Jubilee = 1,
        Free = 2
    }
}
