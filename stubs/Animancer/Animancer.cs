// Stand-in for Animancer (animation playing add-on): only the members this project calls. A transition names a clip to play.
namespace Animancer
{
	public interface ITransition
	{
	}

	[System.Serializable]
	public class ClipTransition : ITransition
	{
		public string clip = "";

		public override string ToString() => clip;
	}
}
