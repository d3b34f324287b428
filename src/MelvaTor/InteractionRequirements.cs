namespace MelvaTor
{
	/// <summary>
	/// What the player must meet to use an interaction: the range (the entry's own radius unless
	/// overridden) and the side the player must face.
	/// </summary>
	[System.Serializable]
	public class InteractionRequirements
	{
		public bool OverrideRadius;
		public float Radius;
		public FacingRequirement FacingRequirement;
	}
}
