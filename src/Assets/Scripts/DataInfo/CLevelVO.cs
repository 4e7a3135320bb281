/// <summary>
/// Pairs a level with two experience figures, exposed as Experience and TotalExperience; all three
/// are set by the constructor and have no setters.
/// </summary>
public class CLevelVO
{
	#region Variables
    private int m_nLvl;
    private int m_nExpr;
    private int m_nAccExpr;
	#endregion

	public CLevelVO(int nLvl, int nExpr, int nAccExpr)
	{
        this.m_nLvl = nLvl;
        this.m_nExpr = nExpr;
        this.m_nAccExpr = nAccExpr;
	}

	#region Properties
    public int Level
    {
        get { return this.m_nLvl; }
    }

    public int Experience
    {
        get { return this.m_nExpr; }
    }

    public int TotalExperience
    {
        get { return this.m_nAccExpr; }
    }
	#endregion
}
