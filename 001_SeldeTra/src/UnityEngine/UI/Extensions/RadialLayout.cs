/*
 * Layout group whose four overrides only call the base, so children are arranged exactly as
 * HorizontalLayoutGroup arranges them.
 */
namespace UnityEngine.UI.Extensions
{
	public class RadialLayout : HorizontalLayoutGroup
	{
		#region implemented abstract members of HorizontalOrVerticalLayoutGroup

		public override void CalculateLayoutInputHorizontal ()
		{
			base.CalculateLayoutInputHorizontal ();
		}

		public override void CalculateLayoutInputVertical ()
		{
			base.CalculateLayoutInputVertical ();
		}

		public override void SetLayoutHorizontal ()
		{
			base.SetLayoutHorizontal ();
		}

		public override void SetLayoutVertical ()
		{
			base.SetLayoutVertical ();
		}

		#endregion
	}
}
