// Stand-in for Unity's Canvas and CanvasGroup (host engine); not Unity's code.
// They hold their values; nothing is drawn.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool blocksRaycasts { get; set; } = true;
	}
}
