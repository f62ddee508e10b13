// Stand-in for Unity's Standard Assets image effect BlurOptimized (host engine); not Unity's code.
// Its `enabled` is the effect: on blurs the camera's picture, off shows it plain.
namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : UnityEngine.MonoBehaviour
	{
	}
}
