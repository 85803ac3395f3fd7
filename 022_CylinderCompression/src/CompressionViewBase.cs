/*
 * Holds the current result set for a results view, and Reset clears the base data and turns
 * auto-scaling back on for both axes.
 */
using System.Windows.Forms;

public partial class CompressionViewBase
    : ResultsBase
{
    public ResultSet GetCurrentResult()
    {
        return currentResult;
    }

    public void SetCurrentResult(ResultSet result)
    {
        currentResult = result;
    }

    public void Reset()
    {
        base.ClearData();
        base.SetAutoScaleX(true);
        base.SetAutoScaleY(true);
    }
}
