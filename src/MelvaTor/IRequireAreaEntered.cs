namespace MelvaTor
{
	/// <summary>
	/// Marks an area part that is told when the player enters the area.
	/// </summary>
	public interface IRequireAreaEntered
	{
		void AreaEntered(AreaLoadInfo info, bool newCycle);
	}
}
