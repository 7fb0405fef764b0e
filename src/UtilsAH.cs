public partial class RMScript
{
	// ***********************************************************************
	// Areas and groupings (UtilsAH)
	// ***********************************************************************

	// the named area's centre as a trigger location string
	private string UtilsAH_ConvertAreaToTriggerString(string strAreaName)
	{
		Area area = GetArea(strAreaName);
		return GetTriggerLocationString(XFractionToMeters(area.mCenterX), ZFractionToMeters(area.mCenterZ));
	}

	// places the grouping for the player at (locX, locZ) in meters
	private void UtilsAH_AddGrouping(int playerID, string strGrouping, float locX, float locZ, string strName, int nIndex, bool bRotate)
	{
		PlaceGroupingAtLoc(strName + nIndex + "_GROUPING_" + this.m_CurrentGroupIndex++, strGrouping, playerID, locX, locZ, bRotate, playerGroupingClass);
	}
}
